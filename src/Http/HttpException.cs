/*
 * Exception carrying an HTTP status code. Its message is a fixed text for ServiceUnavailable;
 * otherwise it is the given message, with a fixed fallback.
 */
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
				if (this.StatusCode == HttpStatusCode.ServiceUnavailable)
				{
					return "只今サーバーメンテナンス中です";
				}
				return base.Message ?? "通信エラーが発生しました";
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
