/*
 * Result of DoPurchaseList: the shop items, plus errorMsg.
 */
using SelroTia.Models;

namespace SelroTia.Http.Response
{
	internal class PurchaseListResponse : ResponseBase
	{
		public ShopItem[] shopDataList;
	}
}
