/*
 * Body posted by DoPurchaseImage: the user and the image to buy.
 */
namespace SelroTia.Http.Request
{
	internal class PurchaseImageRequest
	{
		public uint userID;
		public uint imageID;
	}
}
