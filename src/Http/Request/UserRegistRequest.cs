/*
 * Body for first-run registration: only language and OS are sent.
 */
using System;
using SelroTia.Enum;

namespace SelroTia.Http.Request
{
	internal class UserRegistRequest
	{
		public Language language;
		public SelroTia.Enum.OperatingSystem os;
	}
}
