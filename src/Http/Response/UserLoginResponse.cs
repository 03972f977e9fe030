/*
 * Account state copied by DataManager.Update: coins, chats, bought images, price and admin flag.
 */
using SelroTia.Models;

namespace SelroTia.Http.Response
{
	internal class UserLoginResponse : ResponseBase
	{
		public uint coin;
		public ChatListItem[] chatList;
		public uint[] buyImages;
		public uint imagePrice;
		public bool adminFlg;
	}
}
