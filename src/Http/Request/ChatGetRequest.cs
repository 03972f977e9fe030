/*
 * Body posted by DataManager.DoChatGet: user, story and current language.
 */
namespace SelroTia.Http.Request
{
	internal class ChatGetRequest
	{
		public uint userID;
		public uint storyID;
		public Language language;
	}
}
