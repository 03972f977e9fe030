/*
 * Body posted by DoPurchaseCoinCancel: purchase id and the user.
 */
namespace SelroTia.Http.Request
{
	internal class PurchaseCoinCancelRequest
	{
		public uint id;
		public uint userID;
	}
}
