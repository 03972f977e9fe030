/*
 * Common base of every response type, holding the server's errorMsg field.
 */
namespace SelroTia.Http.Response
{
	internal class ResponseBase
	{
		public string errorMsg;
	}
}
