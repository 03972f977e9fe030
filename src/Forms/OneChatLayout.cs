/*
 * Builds one chat row as a horizontal stack of an actor icon and a content block, the block
 * holding an optional name label plus a message balloon, image or stamp, ordered by which side the
 * item sits on. Messages are added at once, while images and stamps are awaited on the main thread
 * and appended once their source resolves. The onLoadEnd callback goes to the balloon, fires after
 * an image or stamp is built, or fires at once for other chat types. Taps forward to OnTapped,
 * while image taps route to OnTappedImage or OnTappedBuyImage.
 */
using Xamarin.Forms;
using SelroTia.Models;
using SelroTia.Managers;
using System.Threading.Tasks;
using Image = Xamarin.Forms.Image;

namespace SelroTia.Forms
{
    public class OneChatLayout : StackLayout
    {
        private ChatItem m_item;
        /// <summary>
        /// The callbacks are read only when a tap happens, so assigning them after construction
        /// still takes effect.
        /// </summary>
        public System.Action OnTapped { private get; set; }
        public System.Action<Models.Image> OnTappedImage { private get; set; }
        public System.Action<uint> OnTappedBuyImage { private get; set; }

        public OneChatLayout(ChatItem item, System.Action onLoadEnd)
        {
            m_item = item;
            this.Orientation = StackOrientation.Horizontal;

            // Child order sets the layout: Right adds the content block before the icon, Left the
            // icon first; IconPos.None adds neither, leaving only the tap gesture.
            switch(item.ChatPos)
            {
            case Enum.IconPos.Right:
                {
                    this.HorizontalOptions = LayoutOptions.EndAndExpand;

                    CreateMainBlock(item, onLoadEnd);
                    CreateIcon(item.ActorID);
                }
                break;

            case Enum.IconPos.Left:
                {
                    this.HorizontalOptions = LayoutOptions.Start;

                    CreateIcon(item.ActorID);
                    CreateMainBlock(item, onLoadEnd);
                }
                break;
            }

            // The row, the content block and a message balloon each get their own recognizer, and
            // all of them invoke OnTapped.
            this.GestureRecognizers.Add(CreateTapGesture());
        }

        private void CreateIcon(uint actorID)
        {
            // An actor ID of 0 draws no icon; otherwise the ID is zero-padded to three digits, so
            // 7 gives icon_007.png.
            if(actorID == 0)
                return;
            var image = new Image() { Source = ImageSource.FromFile($"icon_{actorID:D3}.png") };
            image.WidthRequest = 48;
            image.HeightRequest = 48;
            image.VerticalOptions = LayoutOptions.StartAndExpand;
			image.Aspect = Aspect.AspectFit;

            this.Children.Add(image);
        }

        private void CreateMainBlock(ChatItem item, System.Action onLoadEnd)
        {
            StackLayout subLayout = new StackLayout();
            subLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            // A name label is added only when the name is non-empty.
            if(!string.IsNullOrEmpty(item.Name))
            {
                var name = new Label()
                {
                    Text = item.Name,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };

                if(item.IsLeft)
                {
                    name.HorizontalOptions = LayoutOptions.Start;
                    // For messages the name is inset 22 units on the outer side, left here and
                    // right in the else branch; the -3 bottom margin pulls the content up under
                    // the name.
                    name.Margin = new Thickness(item.ChatType == Models.ChatType.Message ? 22 : 0, 0, 0, -3);
                }
                else
                {
                    name.HorizontalOptions = LayoutOptions.End;
                    name.Margin = new Thickness(0, 0, item.ChatType == Models.ChatType.Message ? 22 : 0, -3);
                }

                subLayout.Children.Add(name);
            }

            switch(item.ChatType)
            {
            case Models.ChatType.Message:
                subLayout.Children.Add(CreateMessage(item, onLoadEnd));
                break;

            case Models.ChatType.Image:
            case Models.ChatType.BuyImage:
                // The image is appended inside a main-thread callback after its source is awaited,
                // so it lands in subLayout after the constructor has returned and after any name
                // label.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var image = await CreateImage(item, onLoadEnd);
                    subLayout.Children.Add(image);
                });
                break;

            case Models.ChatType.Stamp:
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var image = await CreateStampAsync(item, onLoadEnd);
                    subLayout.Children.Add(image);
                });
                break;

            // Other chat types add no content but still report completion through onLoadEnd.
            default:
                onLoadEnd?.Invoke();
                break;
            }

            // subLayout is attached now, so for images and stamps it stays empty until the awaited
            // content is appended.
            this.Children.Add(subLayout);
            subLayout.GestureRecognizers.Add(CreateTapGesture());
        }

        private Balloon CreateMessage(ChatItem item, System.Action onLoadEnd)
        {
            var balloon = new Balloon(onLoadEnd)
            {
                IconPos = item.ChatPos,
                Text = item.Text
            };
            // Right-side balloons align to the end; other positions keep the default alignment.
            if(item.ChatPos == Enum.IconPos.Right)
                balloon.HorizontalOptions = LayoutOptions.End;
            balloon.GestureRecognizers.Add(CreateTapGesture());
            return balloon;
        }

        private TapGestureRecognizer CreateTapGesture()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, even) => 
            {
                OnTapped?.Invoke();
            };
            return tap;
        }

        private async Task<Image> CreateImage(ChatItem item, System.Action onLoadEnd)
        {
            var source = await item.Image.GetSource();
            var image = new Image() { Source = source };

            image.VerticalOptions = LayoutOptions.StartAndExpand;
            image.Aspect = Aspect.AspectFit;

            image.WidthRequest = 180;
            image.HeightRequest = 160;

            image.HorizontalOptions = item.IsLeft ? LayoutOptions.Start : LayoutOptions.End;

            // onLoadEnd fires once the source is awaited and the view is built, before the
            // caller's callback appends it to the layout.
            onLoadEnd?.Invoke();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // A BuyImage whose id is not in DataManager.Inst.BuyImages asks to be bought
                // through OnTappedBuyImage; a bought one or a plain Image opens through
                // OnTappedImage.
                if(m_item.ChatType == Models.ChatType.BuyImage &&
                    System.Array.Exists(DataManager.Inst.BuyImages, id => id == m_item.Image.id) == false)
                {
                    OnTappedBuyImage?.Invoke(m_item.Image.id);
                }
                else
                {
                    OnTappedImage?.Invoke(m_item.Image);
                }
            };

            image.GestureRecognizers.Add(tap);

            return image;
        }

        private async Task<Image> CreateStampAsync(ChatItem item, System.Action onLoadEnd)
        {
            // Stamps use the same 180 by 160 fit box as images but get no tap handler of their
            // own.
            var source = await item.GetStampSource();
            var image = new Image()
            {
                Source = source,
                Aspect = Aspect.AspectFit,

                WidthRequest = 180,
                HeightRequest = 160,

                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = item.IsLeft ? LayoutOptions.Start : LayoutOptions.End,
            };

            onLoadEnd?.Invoke();

            return image;
        }
    }
}
