/*
 * Static helpers for platform checks, screen width, inspecting the navigation stack, loading an
 * image by id and closing the app, all read from Xamarin.Forms application state.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using SelroTia.Enum;
using Xamarin.Forms;

namespace SelroTia.Utils
{
    static class CommonUtil
    {
        public static bool IsIOS
        {
            get { return Device.iOS == Device.RuntimePlatform; }
        }
        public static bool IsAndroid
        {
            get { return Device.Android == Device.RuntimePlatform; }
        }
        private static double m_width;
        public static double Width
        {
            get
            {
                // Zero marks the width as not yet measured; the first non-zero reading is cached
                // and reused.
                if (m_width == 0)
                {
                    var size = Application.Current.MainPage.Bounds;
                    m_width = size.Width;
                    // Keeps the shorter side, so an 800 by 400 page gives 400 in either
                    // orientation.
                    if (size.Height < m_width)
                    {
                        m_width = size.Height;
                    }
                }
                return m_width;
            }
        }
        public static bool IsPage<T>() where T : Page
        {
            var pages = Application.Current.MainPage.Navigation.NavigationStack;
            // Compares the exact type of the top page, so subclasses of T do not match; the stack
            // must not be empty.
            return typeof(T) == pages[pages.Count - 1].GetType();
        }

        public static async Task<ImageSource> CreateImageSource(uint id)
        {
            if (IsAndroid)
            {
                // On Android the image is downloaded first and served from the stream; the factory
                // returns that same stream object each time it is called.
                var stream = await new WWWWrapper(string.Format("{0}?id={1}", API.DATA_IMAGE, id)).Async();
                return ImageSource.FromStream(() => stream);
            }
            else
            {
                // Other platforms load the image from a URL built from WWWWrapper.BaseUrl, the
                // image path and the id.
                return ImageSource.FromUri(new Uri(string.Format("{0}{1}?id={2}", WWWWrapper.BaseUrl, API.DATA_IMAGE, id)));
            }
        }

        public static void Exit()
        {
            Process.GetCurrentProcess().CloseMainWindow();
        }
    }
}
