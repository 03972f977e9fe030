// Stand-in for Xamarin.Forms: layouts that measure and place their children by requests, text and options.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public Thickness Padding { get { return Get<Thickness>(); } set { Set(value); } }

        internal static Size Outer(View child, double width, double height)
        {
            var margin = child.Margin;
            var size = child.Measure(width - margin.HorizontalThickness, height - margin.VerticalThickness);
            return new Size(size.Width + margin.HorizontalThickness, size.Height + margin.VerticalThickness);
        }

        internal static void Place(View child, Rectangle slot)
        {
            var margin = child.Margin;
            var width = Math.Max(0, slot.Width - margin.HorizontalThickness);
            var height = Math.Max(0, slot.Height - margin.VerticalThickness);
            var size = child.Measure(width, height);
            var childWidth = Fit(child.WidthRequest, child.HorizontalOptions, size.Width, width);
            var childHeight = Fit(child.HeightRequest, child.VerticalOptions, size.Height, height);
            child.Arrange(new Rectangle(slot.X + margin.Left + Offset(child.HorizontalOptions, width - childWidth),
                slot.Y + margin.Top + Offset(child.VerticalOptions, height - childHeight), childWidth, childHeight));
        }

        static double Fit(double request, LayoutOptions options, double measured, double available)
        {
            if (request >= 0 || double.IsInfinity(available))
                return measured;
            return options.Alignment == LayoutAlignment.Fill ? available : Math.Min(measured, available);
        }

        static double Offset(LayoutOptions options, double free)
        {
            if (double.IsInfinity(free) || free < 0)
                return 0;
            return options.Alignment == LayoutAlignment.Center ? free / 2 : options.Alignment == LayoutAlignment.End ? free : 0;
        }

        internal static Size MeasureContent(View content, Thickness padding, double width, double height)
        {
            var size = content == null || !content.IsVisible ? new Size() : Outer(content, width - padding.HorizontalThickness, height - padding.VerticalThickness);
            return new Size(size.Width + padding.HorizontalThickness, size.Height + padding.VerticalThickness);
        }

        internal static void ArrangeContent(View content, Thickness padding, VisualElement owner)
        {
            if (content != null)
                Place(content, new Rectangle(padding.Left, padding.Top, owner.Width - padding.HorizontalThickness, owner.Height - padding.VerticalThickness));
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        public IList<T> Children { get; }

        protected Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        internal IEnumerable<T> VisibleChildren
        {
            get { return Children.Where(child => child.IsVisible); }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return base.LogicalChildren.Concat(Children); }
        }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View m_content;

        public View Content
        {
            get { return m_content; }
            set
            {
                m_content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return base.LogicalChildren.Concat(new Element[] { m_content }.Where(child => child != null)); }
        }

        internal override Size MeasureCore(double width, double height)
        {
            return MeasureContent(m_content, Padding, width, height);
        }

        internal override void ArrangeChildren()
        {
            ArrangeContent(m_content, Padding, this);
        }
    }

    public class ScrollView : ContentView
    {
        /// <summary>
        /// This does nothing and completes at once, while the Xamarin.Forms ScrollView actually
        /// scrolls to the element.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only vertical scrolling is modelled: content gets the given width and unbounded height.
        /// The Xamarin.Forms ScrollView also has an Orientation for horizontal or two-way
        /// scrolling.
        /// </summary>
        internal override Size MeasureCore(double width, double height)
        {
            return MeasureContent(Content, Padding, width, double.PositiveInfinity);
        }

        internal override void ArrangeChildren()
        {
            if (Content == null)
                return;
            var padding = Padding;
            var width = Width - padding.HorizontalThickness;
            var height = Math.Max(Height - padding.VerticalThickness, Outer(Content, width, double.PositiveInfinity).Height);
            Place(Content, new Rectangle(padding.Left, padding.Top, width, height));
        }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get { return Get<StackOrientation>(); } set { Set(value); } }
        public double Spacing { get { return Get(6.0); } set { Set(value); } }

        bool IsVertical
        {
            get { return Orientation == StackOrientation.Vertical; }
        }

        List<Size> MeasureChildren(double width, double height)
        {
            var padding = Padding;
            width -= padding.HorizontalThickness;
            height -= padding.VerticalThickness;
            return VisibleChildren.Select(child => Outer(child, IsVertical ? width : double.PositiveInfinity, IsVertical ? double.PositiveInfinity : height)).ToList();
        }

        internal override Size MeasureCore(double width, double height)
        {
            var sizes = MeasureChildren(width, height);
            var length = sizes.Sum(size => IsVertical ? size.Height : size.Width) + Spacing * Math.Max(0, sizes.Count - 1);
            var across = sizes.Count == 0 ? 0 : sizes.Max(size => IsVertical ? size.Width : size.Height);
            var padding = Padding;
            return IsVertical ? new Size(across + padding.HorizontalThickness, length + padding.VerticalThickness)
                : new Size(length + padding.HorizontalThickness, across + padding.VerticalThickness);
        }

        internal override void ArrangeChildren()
        {
            var padding = Padding;
            var children = VisibleChildren.ToList();
            var sizes = MeasureChildren(Width, Height);
            var innerWidth = Width - padding.HorizontalThickness;
            var innerHeight = Height - padding.VerticalThickness;
            var free = (IsVertical ? innerHeight : innerWidth) - sizes.Sum(size => IsVertical ? size.Height : size.Width) - Spacing * Math.Max(0, sizes.Count - 1);
            var expanders = children.Count(child => (IsVertical ? child.VerticalOptions : child.HorizontalOptions).Expands);
            var position = IsVertical ? padding.Top : padding.Left;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                var length = IsVertical ? sizes[i].Height : sizes[i].Width;
                if (free > 0 && (IsVertical ? child.VerticalOptions : child.HorizontalOptions).Expands)
                    length += free / expanders;
                Place(child, IsVertical ? new Rectangle(padding.Left, position, innerWidth, length) : new Rectangle(position, padding.Top, length, innerHeight));
                position += length + Spacing;
            }
        }
    }

    public class Grid : Layout<View>
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public double RowSpacing { get { return Get(6.0); } set { Set(value); } }
        public double ColumnSpacing { get { return Get(6.0); } set { Set(value); } }

        public static int GetRow(BindableObject view)
        {
            return view.Get(0, "Grid.Row");
        }

        public static void SetRow(BindableObject view, int value)
        {
            view.SetValue("Grid.Row", value);
        }

        public static int GetColumn(BindableObject view)
        {
            return view.Get(0, "Grid.Column");
        }

        public static void SetColumn(BindableObject view, int value)
        {
            view.SetValue("Grid.Column", value);
        }

        double[] Lengths(List<GridLength> lengths, double available, double spacing, Func<View, int> index, Func<View, double> measure)
        {
            var result = new double[lengths.Count];
            for (var i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Absolute)
                    result[i] = lengths[i].Value;
                else if (lengths[i].GridUnitType == GridUnitType.Auto || double.IsInfinity(available))
                    result[i] = VisibleChildren.Where(child => Math.Min(index(child), lengths.Count - 1) == i).Select(measure).DefaultIfEmpty(0).Max();
            }
            var stars = lengths.Where(length => length.GridUnitType == GridUnitType.Star).Sum(length => length.Value);
            var rest = available - spacing * (lengths.Count - 1) - result.Sum();
            for (var i = 0; i < lengths.Count && !double.IsInfinity(available); i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Star)
                    result[i] = Math.Max(0, rest * lengths[i].Value / stars);
            }
            return result;
        }

        void Solve(double width, double height, out double[] columns, out double[] rows)
        {
            var padding = Padding;
            var columnLengths = ColumnDefinitions.Select(column => column.Width).DefaultIfEmpty(GridLength.Star).ToList();
            var rowLengths = RowDefinitions.Select(row => row.Height).DefaultIfEmpty(GridLength.Star).ToList();
            var widths = Lengths(columnLengths, width - padding.HorizontalThickness, ColumnSpacing, GetColumn, child => Outer(child, double.PositiveInfinity, double.PositiveInfinity).Width);
            columns = widths;
            rows = Lengths(rowLengths, height - padding.VerticalThickness, RowSpacing, GetRow, child => Outer(child, widths[Math.Min(GetColumn(child), widths.Length - 1)], double.PositiveInfinity).Height);
        }

        internal override Size MeasureCore(double width, double height)
        {
            double[] columns, rows;
            Solve(width, height, out columns, out rows);
            var padding = Padding;
            return new Size(columns.Sum() + ColumnSpacing * (columns.Length - 1) + padding.HorizontalThickness,
                rows.Sum() + RowSpacing * (rows.Length - 1) + padding.VerticalThickness);
        }

        internal override void ArrangeChildren()
        {
            double[] columns, rows;
            Solve(Width, Height, out columns, out rows);
            var padding = Padding;
            foreach (var child in VisibleChildren)
            {
                var column = Math.Min(GetColumn(child), columns.Length - 1);
                var row = Math.Min(GetRow(child), rows.Length - 1);
                var x = padding.Left + columns.Take(column).Sum() + ColumnSpacing * column;
                var y = padding.Top + rows.Take(row).Sum() + RowSpacing * row;
                Place(child, new Rectangle(x, y, columns[column], rows[row]));
            }
        }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static Rectangle GetLayoutBounds(BindableObject view)
        {
            return view.Get(new Rectangle(0, 0, -1, -1), "AbsoluteLayout.LayoutBounds");
        }

        public static void SetLayoutBounds(BindableObject view, Rectangle bounds)
        {
            view.SetValue("AbsoluteLayout.LayoutBounds", bounds);
        }

        Rectangle ChildBounds(View child)
        {
            var bounds = GetLayoutBounds(child);
            var size = child.Measure(double.PositiveInfinity, double.PositiveInfinity);
            return new Rectangle(bounds.X, bounds.Y, bounds.Width < 0 ? size.Width : bounds.Width, bounds.Height < 0 ? size.Height : bounds.Height);
        }

        internal override Size MeasureCore(double width, double height)
        {
            var bounds = VisibleChildren.Select(ChildBounds).ToList();
            return new Size(bounds.Select(b => b.X + b.Width).DefaultIfEmpty(0).Max(), bounds.Select(b => b.Y + b.Height).DefaultIfEmpty(0).Max());
        }

        /// <summary>
        /// Children are placed at their bounds measured from the layout's own origin, with Padding
        /// not applied. Xamarin.Forms offsets them by the layout's padding.
        /// </summary>
        internal override void ArrangeChildren()
        {
            foreach (var child in VisibleChildren)
                child.Arrange(ChildBounds(child));
        }
    }

    public static class LayoutChildrenExtensions
    {
        public static void Add(this IList<View> children, View view, Point position)
        {
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(position.X, position.Y, -1, -1));
            children.Add(view);
        }

        /// <summary>
        /// The flags are dropped, so bounds are always taken as absolute units. In Xamarin.Forms,
        /// AbsoluteLayoutFlags can make X, Y, width or height proportional to the layout.
        /// </summary>
        public static void Add(this IList<View> children, View view, Rectangle bounds, AbsoluteLayoutFlags flags)
        {
            AbsoluteLayout.SetLayoutBounds(view, bounds);
            children.Add(view);
        }

        public static void Add(this IList<View> children, View view, int left, int top)
        {
            Grid.SetColumn(view, left);
            Grid.SetRow(view, top);
            children.Add(view);
        }
    }
}
