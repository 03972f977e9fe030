/*
 * Wraps calls to the story API. Each wrapper joins its path to the shared BaseUrl and sends
 * through one static HttpClient. POST bodies go out as JSON and can be parsed back into a type,
 * while GET returns the raw response stream. Every failure is first shown to the user as an alert,
 * then thrown as HttpException, so callers both see the message and have to handle the exception.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelroTia.Http;
using SelroTia.Http.Response;
using Xamarin.Forms;

namespace SelroTia.Utils
{
    class WWWWrapper
    {
        private static readonly HttpClient m_client = new HttpClient();

        /// <summary>
        /// Static and settable, so changing it redirects every later request, including those made
        /// by wrappers already built.
        /// </summary>
        public static string BaseUrl { get; set; } = "https://api.story.example";

        private readonly string m_path;

        public WWWWrapper(string path)
        {
            m_path = path;
        }

        public async Task<T> PostAsync<T>(object request)
        {
            return JsonConvert.DeserializeObject<T>(await PostAsync(request));
        }

        public async Task<string> PostAsync(object request)
        {
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            var response = await SendAsync(() => m_client.PostAsync(BaseUrl + m_path, content));
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<Stream> Async()
        {
            var response = await SendAsync(() => m_client.GetAsync(BaseUrl + m_path));
            return await response.Content.ReadAsStreamAsync();
        }

        private async Task<HttpResponseMessage> SendAsync(Func<Task<HttpResponseMessage>> send)
        {
            HttpException error;
            try
            {
                var response = await send();
                if (response.IsSuccessStatusCode)
                {
                    return response;
                }
                // For a non-success status, the server's errorMsg becomes the alert text and the
                // exception message.
                error = new HttpException(response.StatusCode, ErrorMessage(await response.Content.ReadAsStringAsync()));
            }
            catch (HttpRequestException)
            {
                // Network failures carry status 0 and the generic communication error text.
                error = new HttpException(0, Text.CommunicationError.Get());
            }
            // The alert is awaited before the throw, so the caller resumes only after the user
            // dismisses it.
            await Application.Current.MainPage.DisplayAlert(Text.Error.Get(), error.Message, Text.OK.Get());
            throw error;
        }

        private static string ErrorMessage(string body)
        {
            try
            {
                // A body without errorMsg, or one that is not valid JSON, falls back to the
                // generic communication error.
                return JsonConvert.DeserializeObject<ResponseBase>(body)?.errorMsg ?? Text.CommunicationError.Get();
            }
            catch (JsonException)
            {
                return Text.CommunicationError.Get();
            }
        }
    }
}
