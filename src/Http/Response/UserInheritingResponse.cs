/*
 * Login state plus the password DoInheriting saves as the new credential.
 */
namespace SelroTia.Http.Response
{
	internal class UserInheritingResponse : UserLoginResponse
	{
		public string password;
	}
}
