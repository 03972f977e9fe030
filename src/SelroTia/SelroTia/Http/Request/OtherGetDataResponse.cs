using SelroTia.Http.Response;

namespace SelroTia.Http.Request
{
	internal class OtherGetDataResponse : ResponseBase
	{
		public uint id;
		public string text;
	}
}
