/*
 * Body posted by DoFavoriteChange: user, story and the favorite value.
 */
using System;

namespace SelroTia.Http.Request
{
	internal class FavoriteRequest
	{
		public uint userID;
		public uint storyID;
		public SelroTia.Enum.Favorite favorite;
	}
}
