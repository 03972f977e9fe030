/*
 * Login state plus the new user id and password saved on registration.
 */
using SelroTia.Models;

namespace SelroTia.Http.Response
{
	internal class UserRegistResponse : UserLoginResponse
	{
		public uint userID;
		public string password;
	}
}
