/*
 * Result of DoPurchaseImage; DataManager takes the coin balance from it.
 */
namespace SelroTia.Http.Response
{
	internal class PurchaseImageResponse : ResponseBase
	{
		public uint coin;
	}
}
