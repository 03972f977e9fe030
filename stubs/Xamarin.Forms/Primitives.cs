// Stand-in for Xamarin.Forms: the value types and enumerations that SelroTia uses.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum GestureStatus { Started, Running, Completed, Canceled }
    /// <summary>
    /// Only None is defined, unlike Xamarin.Forms, where this is a flags enumeration with members
    /// for proportional position and size.
    /// </summary>
    public enum AbsoluteLayoutFlags { None }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement }
    public enum FontAttributes { None, Bold, Italic }
    public enum TextAlignment { Start, Center, End }
    public enum LayoutAlignment { Start, Center, End, Fill }
    public enum GridUnitType { Absolute, Star, Auto }

    public struct Point
    {
        public static readonly Point Zero = new Point();

        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct Rectangle
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double HorizontalThickness { get { return Left + Right; } }
        public double VerticalThickness { get { return Top + Bottom; } }

        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public struct LayoutOptions
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }
    }

    public struct GridLength
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }

        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }
    }

    public struct Color
    {
        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Black = new Color(0, 0, 0, 1);
        public static readonly Color White = new Color(1, 1, 1, 1);
        public static readonly Color Lime = new Color(0, 1, 0, 1);

        public double R { get; private set; }
        public double G { get; private set; }
        public double B { get; private set; }
        public double A { get; private set; }

        public Color(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Strips any leading '#' and parses the rest as one hex number, taking alpha from the top
        /// byte only when the string is longer than seven characters, so "#FF8000" gives alpha 1.
        /// Three- and four-digit forms are read as plain numbers and a bad string throws, unlike
        /// Xamarin.Forms, which expands the short forms and gives Color.Default for other lengths.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var value = uint.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            var alpha = hex.Length > 7 ? (value >> 24) / 255.0 : 1;
            return new Color((value >> 16 & 255) / 255.0, (value >> 8 & 255) / 255.0, (value & 255) / 255.0, alpha);
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
    }

    public class TappedEventArgs : EventArgs
    {
        public object Parameter { get; private set; }

        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }
    }

    public class PanUpdatedEventArgs : EventArgs
    {
        public GestureStatus StatusType { get; private set; }
        public double TotalX { get; private set; }
        public double TotalY { get; private set; }

        public PanUpdatedEventArgs(GestureStatus type, double totalX, double totalY)
        {
            StatusType = type;
            TotalX = totalX;
            TotalY = totalY;
        }
    }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public GestureStatus Status { get; private set; }
        public double Scale { get; private set; }
        public Point ScaleOrigin { get; private set; }

        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale, Point origin)
        {
            Status = status;
            Scale = scale;
            ScaleOrigin = origin;
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public object SelectedItem { get; private set; }

        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }
    }
}
