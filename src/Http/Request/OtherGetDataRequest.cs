/*
 * Body posted by DoOtherGetData: requested data type and current language.
 */
namespace SelroTia.Http.Request
{
	internal class OtherGetDataRequest
	{
		public OtherGetDataType type;
		public Language language;
	}
}
