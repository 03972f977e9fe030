// Stand-in for Xamarin.Forms: visual elements, views, gestures and image sources, laid out without pixels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name { get; private set; }

        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }
    }

    public class VisualElement : Element
    {
        public event EventHandler SizeChanged;

        public bool IsVisible { get { return Get(true); } set { Set(value); } }
        public bool IsEnabled { get { return Get(true); } set { Set(value); } }
        public double Opacity { get { return Get(1.0); } set { Set(value); } }
        public double Scale { get { return Get(1.0); } set { Set(value); } }
        public double TranslationX { get { return Get<double>(); } set { Set(value); } }
        public double TranslationY { get { return Get<double>(); } set { Set(value); } }
        public double AnchorX { get { return Get(0.5); } set { Set(value); } }
        public double AnchorY { get { return Get(0.5); } set { Set(value); } }
        public double Rotation { get { return Get<double>(); } set { Set(value); } }
        public double WidthRequest { get { return Get(-1.0); } set { Set(value); } }
        public double HeightRequest { get { return Get(-1.0); } set { Set(value); } }
        public double MinimumWidthRequest { get { return Get(-1.0); } set { Set(value); } }
        public Color BackgroundColor { get { return Get(Color.Default); } set { Set(value); } }
        /// <summary>
        /// A new Style writes each setter straight onto its property, so it replaces values set
        /// earlier, unlike Xamarin.Forms, where a locally set value wins over a style.
        /// </summary>
        public Style Style { get { return Get<Style>(); } set { if (Set(value)) value?.Apply(this); } }

        public double X { get; private set; } = -1;
        public double Y { get; private set; } = -1;
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public Rectangle Bounds { get { return new Rectangle(X, Y, Width, Height); } }

        /// <summary>
        /// Looks for an implicit style only in Application.Current.Resources, under the full type
        /// name, and applies it once at construction. Xamarin.Forms instead searches the resources
        /// up the parent chain and applies the style again as the element moves.
        /// </summary>
        public VisualElement()
        {
            object style = null;
            if (Application.Current?.Resources?.TryGetValue(GetType().FullName, out style) == true)
                ((Style)style).Apply(this);
        }

        internal void SetItems(IEnumerable items, NotifyCollectionChangedEventHandler changed, [CallerMemberName] string name = null)
        {
            var old = Get<IEnumerable>(null, name) as INotifyCollectionChanged;
            if (!SetValue(name, items))
                return;
            if (old != null)
                old.CollectionChanged -= changed;
            if (items is INotifyCollectionChanged observed)
                observed.CollectionChanged += changed;
            changed(this, null);
        }

        internal Size Measure(double width, double height)
        {
            if (WidthRequest >= 0)
                width = WidthRequest;
            if (HeightRequest >= 0)
                height = HeightRequest;
            var size = MeasureCore(width, height);
            return new Size(WidthRequest >= 0 ? WidthRequest : size.Width, HeightRequest >= 0 ? HeightRequest : size.Height);
        }

        internal virtual Size MeasureCore(double width, double height)
        {
            return new Size(40, 40);
        }

        internal void Arrange(Rectangle bounds)
        {
            X = bounds.X;
            Y = bounds.Y;
            if (bounds.Width != Width || bounds.Height != Height)
            {
                Width = bounds.Width;
                Height = bounds.Height;
                OnSizeAllocated(Width, Height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
            ArrangeChildren();
        }

        internal virtual void ArrangeChildren()
        {
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }
    }

    public class View : VisualElement
    {
        public Thickness Margin { get { return Get<Thickness>(); } set { Set(value); } }
        public LayoutOptions HorizontalOptions { get { return Get(LayoutOptions.Fill); } set { Set(value); } }
        public LayoutOptions VerticalOptions { get { return Get(LayoutOptions.Fill); } set { Set(value); } }
        public IList<GestureRecognizer> GestureRecognizers { get; }

        public View()
        {
            GestureRecognizers = new ElementCollection<GestureRecognizer>(this);
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return GestureRecognizers; }
        }
    }

    public class GestureRecognizer : Element
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public event EventHandler Tapped;

        public int NumberOfTapsRequired { get; set; } = 1;
        public object CommandParameter { get { return Get<object>(); } set { Set(value); } }

        internal void SendTapped(View view)
        {
            Tapped?.Invoke(view, new TappedEventArgs(CommandParameter));
        }
    }

    public sealed class PanGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;

        internal void SendPan(View view, GestureStatus status, double x, double y)
        {
            PanUpdated?.Invoke(view, new PanUpdatedEventArgs(status, x, y));
        }
    }

    public sealed class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;

        internal void SendPinch(View view, GestureStatus status, double scale, Point origin)
        {
            PinchUpdated?.Invoke(view, new PinchGestureUpdatedEventArgs(status, scale, origin));
        }
    }

    public class Label : View
    {
        public string Text { get { return Get<string>(); } set { Set(value); } }
        public double FontSize { get { return Get(14.0); } set { Set(value); } }
        public Color TextColor { get { return Get(Color.Default); } set { Set(value); } }
        public LineBreakMode LineBreakMode { get { return Get(LineBreakMode.WordWrap); } set { Set(value); } }
        public FontAttributes FontAttributes { get { return Get<FontAttributes>(); } set { Set(value); } }
        public TextAlignment HorizontalTextAlignment { get { return Get<TextAlignment>(); } set { Set(value); } }
        public TextAlignment VerticalTextAlignment { get { return Get<TextAlignment>(); } set { Set(value); } }

        internal override Size MeasureCore(double width, double height)
        {
            return TextSize(Text, FontSize, LineBreakMode == LineBreakMode.NoWrap ? double.PositiveInfinity : width);
        }

        /// <summary>
        /// Estimates size without real fonts. A character below U+2E80 counts as 0.55 of the font
        /// size and any other as the full size, a line breaks at '\n' or when the next character
        /// would overflow the width, and each line is 1.25 font sizes tall. For example, "abc" at
        /// 14 gives a width of ceil(23.1) = 24 and a height of ceil(17.5) = 18.
        /// </summary>
        internal static Size TextSize(string text, double fontSize, double width)
        {
            double lineWidth = 0, maxWidth = 0;
            var lines = 1;
            foreach (var c in text ?? string.Empty)
            {
                var charWidth = c < 0x2E80 ? fontSize * 0.55 : fontSize;
                if (c == '\n' || (lineWidth > 0 && lineWidth + charWidth > width))
                {
                    lines++;
                    maxWidth = Math.Max(maxWidth, lineWidth);
                    lineWidth = 0;
                }
                if (c != '\n')
                    lineWidth += charWidth;
            }
            return new Size(Math.Ceiling(Math.Max(maxWidth, lineWidth)), Math.Ceiling(lines * fontSize * 1.25));
        }
    }

    public class Button : View
    {
        public event EventHandler Clicked;

        public string Text { get { return Get<string>(); } set { Set(value); } }
        public double FontSize { get { return Get(14.0); } set { Set(value); } }
        public Color TextColor { get { return Get(Color.Default); } set { Set(value); } }
        public Color BorderColor { get { return Get(Color.Default); } set { Set(value); } }

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        internal override Size MeasureCore(double width, double height)
        {
            var size = Label.TextSize(Text, FontSize, width - 32);
            return new Size(size.Width + 32, size.Height + 24);
        }
    }

    public class Entry : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Entry), null, BindingMode.TwoWay);

        public string Text { get { return Get<string>(); } set { Set(value); } }
        public int MaxLength { get { return Get(int.MaxValue); } set { Set(value); } }
        public Keyboard Keyboard { get { return Get(Keyboard.Default); } set { Set(value); } }

        internal override Size MeasureCore(double width, double height)
        {
            return new Size(Math.Max(100, Label.TextSize(Text, 14, width).Width), 40);
        }
    }

    public class BoxView : View
    {
        public Color Color { get { return Get(Color.Default); } set { Set(value); } }
    }

    public class Image : View
    {
        public ImageSource Source { get { return Get<ImageSource>(); } set { Set(value); } }
        public Aspect Aspect { get { return Get<Aspect>(); } set { Set(value); } }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        public static ImageSource FromStream(Func<Stream> stream)
        {
            return new StreamImageSource { Stream = stream };
        }

        public static ImageSource FromUri(Uri uri)
        {
            return new UriImageSource { Uri = uri };
        }

        /// <summary>
        /// Always makes a file source, unlike Xamarin.Forms, which makes a URI source when the
        /// string is an absolute URI that is not a file URI.
        /// </summary>
        public static implicit operator ImageSource(string source)
        {
            return FromFile(source);
        }

        internal abstract string Describe();
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        internal override string Describe()
        {
            return File;
        }
    }

    public sealed class StreamImageSource : ImageSource
    {
        long? m_length;

        public Func<Stream> Stream { get; set; }

        internal override string Describe()
        {
            if (m_length == null)
            {
                var copy = new MemoryStream();
                Stream().CopyTo(copy);
                m_length = copy.Length;
            }
            return "stream " + m_length + " bytes";
        }
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }

        internal override string Describe()
        {
            return Uri.ToString();
        }
    }

    public class Picker : View
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(Picker), null, BindingMode.TwoWay);

        public event EventHandler SelectedIndexChanged;

        public BindingBase ItemDisplayBinding { get; set; }

        public IList ItemsSource
        {
            get { return Get<IList>(); }
            set { SetItems(value, OnItemsChanged); }
        }

        /// <summary>
        /// An index outside the items is stored as given, with SelectedItem set to null, whereas
        /// Xamarin.Forms clamps SelectedIndex into the range -1 to Count-1.
        /// </summary>
        public int SelectedIndex
        {
            get { return Get(-1); }
            set
            {
                if (!Set(value))
                    return;
                SelectedItem = value < 0 || ItemsSource == null || value >= ItemsSource.Count ? null : ItemsSource[value];
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get { return Get<object>(); }
            set
            {
                if (Set(value))
                    SelectedIndex = ItemsSource?.IndexOf(value) ?? -1;
            }
        }

        internal IEnumerable<string> Titles
        {
            get { return (ItemsSource ?? new object[0]).Cast<object>().Select(item => ((Binding)ItemDisplayBinding)?.Evaluate(item)?.ToString() ?? item?.ToString()); }
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedIndex = ItemsSource?.IndexOf(SelectedItem) ?? -1;
        }

        internal override Size MeasureCore(double width, double height)
        {
            return new Size(100, 40);
        }
    }

    public class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View m_view;

        public View View
        {
            get { return m_view; }
            set
            {
                m_view = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return new Element[] { m_view }.Where(view => view != null); }
        }
    }

    public class DataTemplate
    {
        readonly Func<object> m_loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            m_loadTemplate = loadTemplate;
        }

        public object CreateContent()
        {
            return m_loadTemplate();
        }
    }

    public class ListView : View
    {
        readonly List<Cell> m_cells = new List<Cell>();

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public bool HasUnevenRows { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; set; }
        public bool IsPullToRefreshEnabled { get { return Get(false); } set { Set(value); } }
        public bool IsRefreshing { get { return Get(false); } set { Set(value); } }
        public ICommand RefreshCommand { get { return Get<ICommand>(); } set { Set(value); } }

        public DataTemplate ItemTemplate
        {
            get { return Get<DataTemplate>(); }
            set
            {
                if (Set(value))
                    Rebuild(null, null);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return Get<IEnumerable>(); }
            set { SetItems(value, Rebuild); }
        }

        public object SelectedItem
        {
            get { return Get<object>(); }
            set
            {
                if (Set(value))
                    ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        internal IEnumerable<View> Rows
        {
            get { return m_cells.OfType<ViewCell>().Select(cell => cell.View).Where(view => view != null); }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return base.LogicalChildren.Concat(m_cells); }
        }

        internal void SendRefreshing()
        {
            if (!IsPullToRefreshEnabled)
                return;
            IsRefreshing = true;
            RefreshCommand?.Execute(null);
        }

        /// <summary>
        /// Any change drops every cell and builds new ones from the template, whatever
        /// CachingStrategy says, while Xamarin.Forms updates only the cells the change touches.
        /// </summary>
        void Rebuild(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var cell in m_cells)
                cell.Parent = null;
            m_cells.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var cell = (Cell)ItemTemplate.CreateContent();
                m_cells.Add(cell);
                Adopt(cell);
                cell.BindingContext = item;
            }
            Device.Invalidate();
        }

        internal override Size MeasureCore(double width, double height)
        {
            return new Size(width, Rows.Sum(row => Layout.Outer(row, width, double.PositiveInfinity).Height));
        }

        internal override void ArrangeChildren()
        {
            double y = 0;
            foreach (var row in Rows)
            {
                var height = Layout.Outer(row, Width, double.PositiveInfinity).Height;
                Layout.Place(row, new Rectangle(0, y, Width, height));
                y += height;
            }
        }
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Sets Opacity at once and ignores length. The result, true, means a canceled animation in
        /// Xamarin.Forms, whose FadeTo animates and gives false when it runs to the end.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250)
        {
            view.Opacity = opacity;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Does nothing, unlike Xamarin.Forms; FadeTo here never leaves an animation running.
        /// </summary>
        public static void CancelAnimations(this VisualElement view)
        {
        }
    }
}
