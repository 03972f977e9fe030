/*
 * Body posted by DoPurchaseList, identifying only the user.
 */
namespace SelroTia.Http.Request
{
	internal class PurchaseListRequest
	{
		public uint userID;
	}
}
