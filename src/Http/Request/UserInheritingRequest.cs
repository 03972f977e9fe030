/*
 * Body posted by DoInheriting: existing user id, entered code, language and OS.
 */
using System;
using SelroTia.Enum;

namespace SelroTia.Http.Request
{
	internal class UserInheritingRequest
	{
		public uint userID;
		public string password;
		public Language language;
		public SelroTia.Enum.OperatingSystem os;
	}
}
