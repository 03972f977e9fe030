using System;
using System.Net;
namespace SelroTia.Http
{
	internal class HttpException : Exception
	{
		public HttpStatusCode StatusCode { get; private set; }
		public override string Message
		{
			get
			{
				bool flag = this.StatusCode == HttpStatusCode.ServiceUnavailable;
				string result;
				if (flag)
				{
					result = "只今サーバーメンテナンス中です";
				}
				else
				{
					result = (base.Message ?? "通信エラーが発生しました");
				}
				return result;
			}
		}
		public HttpException(HttpStatusCode code)
		{
			this.StatusCode = code;
		}
		public HttpException(HttpStatusCode code, string msg) : base(msg)
		{
			this.StatusCode = code;
		}
	}
}
