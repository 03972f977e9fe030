/*
 * Wraps one ImageSource for binding. The constructor sets it without a change notification, while
 * later assignments notify.
 */
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class ImageViewModel : BaseViewModel
    {
        private ImageSource source;
        public ImageSource Source
        {
            get { return source; }
            set { SetProperty(ref source, value); }
        }

        public ImageViewModel(ImageSource source)
        {
            this.source = source;
        }
    }
}
