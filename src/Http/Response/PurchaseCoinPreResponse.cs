/*
 * Result of DoPurchaseCoinPre, carrying only an id besides errorMsg.
 */
namespace SelroTia.Http.Response
{
	internal class PurchaseCoinPreResponse : ResponseBase
	{
		public uint id;
	}
}
