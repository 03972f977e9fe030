/*
 * Body posted by DoPurchaseCoin: id, user and the saved receipt JSON.
 */
namespace SelroTia.Http.Request
{
	internal class PurchaseCoinRequest
	{
		public uint id;
		public uint userID;
		public string receipt;
	}
}
