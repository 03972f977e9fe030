/*
 * Result of DoOtherGetData: an id and a text, plus errorMsg.
 */
namespace SelroTia.Http.Response
{
	internal class OtherGetDataResponse : ResponseBase
	{
		public uint id;
		public string text;
	}
}
