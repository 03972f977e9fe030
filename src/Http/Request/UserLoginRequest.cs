/*
 * Body for an existing user's login: saved id, password and language.
 */
namespace SelroTia.Http.Request
{
	internal class UserLoginRequest
	{
		public uint userID;
		public string password;
		public Language language;
	}
}
