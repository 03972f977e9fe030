/*
 * Result of DoPurchaseCoin; DataManager takes the coin balance from it.
 */
namespace SelroTia.Http.Response
{
	internal class PurchaseCoinResponse : ResponseBase
	{
		public uint coin;
	}
}
