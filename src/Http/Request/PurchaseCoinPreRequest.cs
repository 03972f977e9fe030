/*
 * Body posted by DoPurchaseCoinPre: the user and the shop item id.
 */
namespace SelroTia.Http.Request
{
	internal class PurchaseCoinPreRequest
	{
		public uint userID;
		public uint shopID;
	}
}
