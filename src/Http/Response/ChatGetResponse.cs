/*
 * Login-style account state plus the chat items of one story.
 */
using SelroTia.Models;

namespace SelroTia.Http.Response
{
	internal class ChatGetResponse : UserLoginResponse
	{
		public ChatItem[] dataList;
	}
}
