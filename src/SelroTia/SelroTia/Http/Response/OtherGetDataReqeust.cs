namespace SelroTia.Http.Response
{
	internal class OtherGetDataReqeust
	{
		public OtherGetDataType type;
		public Language language;
	}
}
