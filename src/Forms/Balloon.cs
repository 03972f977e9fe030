/*
 * Draws a speech bubble around wrapped text. The bubble is white when the icon is on the left and
 * lime otherwise. Setting Text clears the layout and places a bare label. The label's SizeChanged
 * handler then measures it and caps its width. On the main thread it rebuilds the bubble from four
 * rotated corner images, two crossing boxes and a nozzle image, then re-adds the label. The
 * constructor's callback runs once, after the first completed build.
 */
using System;
using SelroTia.Enum;
using SelroTia.Utils;
using Xamarin.Forms;
namespace SelroTia.Forms
{
	internal class Balloon : ContentView
	{
		private Action m_loadEnd;
		/// <summary>
		/// Cached screen width minus 128. Zero means not yet computed; for example, a width of 375
		/// gives 247.
		/// </summary>
		public static double MAX_WIDTH
		{
			get
			{
				if (Balloon.m_maxWidth == 0.0)
				{
					Balloon.m_maxWidth = CommonUtil.Width - 128.0;
				}
				return Balloon.m_maxWidth;
			}
		}
		public Balloon(Action onLoadEnd)
		{
			this.m_loadEnd = onLoadEnd;
			base.Content = this.m_absoluteLayout;
		}
		/// <summary>
		/// Only a Text change rebuilds the bubble, so IconPos should be set before Text for the
		/// bubble to get the right side and colour.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == "Text")
			{
				this.m_absoluteLayout.Children.Clear();
				this.InitLayout();
			}
		}
		public string Text
		{
			get
			{
				return (string)base.GetValue(Balloon.TextProperty);
			}
			set
			{
				base.SetValue(Balloon.TextProperty, value);
			}
		}
		public SelroTia.Enum.IconPos IconPos
		{
			get
			{
				return (SelroTia.Enum.IconPos)base.GetValue(Balloon.IconPosProperty);
			}
			set
			{
				base.SetValue(Balloon.IconPosProperty, value);
			}
		}
		private bool IsLeft
		{
			get
			{
				return this.IconPos == SelroTia.Enum.IconPos.Left;
			}
		}
		private void InitLayout()
		{
			// The corner radius follows the platform's small label size. For example, a small size
			// of 14 gives radius 19 and font size 14. The icon side gets a gutter one radius wide.
			double radius = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 5.0;
			double fontSize = radius - 5.0;
			double leftMargin = this.IsLeft ? radius : 0.0;
			double rightMargin = this.IsLeft ? 0.0 : radius;
			Label bodyLabel = new Label
			{
				LineBreakMode = LineBreakMode.CharacterWrap,
				TextColor = Color.Black,
				FontSize = fontSize,
				MinimumWidthRequest = fontSize,
				Text = this.Text
			};
			bodyLabel.SizeChanged += delegate(object sender, EventArgs e)
			{
				// A label wider than MAX_WIDTH is only capped here. The resulting relayout raises
				// SizeChanged again, and the else branch then draws the bubble.
				if (Balloon.MAX_WIDTH < bodyLabel.Width)
				{
					bodyLabel.WidthRequest = Balloon.MAX_WIDTH;
				}
				else
				{
					// This is the full footprint, including the gutter. For example, a 100 by 20
					// label with radius 19 gives 138 by 39, which is then clamped to at least 54
					// by 37.
					double width = bodyLabel.Width + radius * 2.0;
					double height = bodyLabel.Height + radius;
					if (width < 54.0)
					{
						width = 54.0;
					}
					Console.WriteLine(width);
					if (height < 37.0)
					{
						height = 37.0;
					}
					Device.BeginInvokeOnMainThread(delegate
					{
						this.m_absoluteLayout.Children.Clear();
						this.m_absoluteLayout.Children.Add(this.CreateSector(radius, 0), new Point(leftMargin, 0.0));
						this.m_absoluteLayout.Children.Add(this.CreateSector(radius, 90), new Point(width - radius - rightMargin, 0.0));
						this.m_absoluteLayout.Children.Add(this.CreateSector(radius, 180), new Point(width - radius - rightMargin, height - radius));
						this.m_absoluteLayout.Children.Add(this.CreateSector(radius, 270), new Point(leftMargin, height - radius));
						Color color = this.IsLeft ? Color.White : Color.Lime;
						BoxView centerColumn = new BoxView
						{
							Color = color
						};
						// The column and row overlap the corner images by one unit so no seam
						// shows. Together they fill a body that is one radius narrower than width,
						// leaving the gutter for the nozzle.
						this.m_absoluteLayout.Children.Add(centerColumn, new Rectangle(leftMargin + radius - 1.0, 0.0, width - radius * 3.0 + 1.0, height), AbsoluteLayoutFlags.None);
						BoxView centerRow = new BoxView
						{
							Color = color
						};
						this.m_absoluteLayout.Children.Add(centerRow, new Rectangle(leftMargin, radius - 1.0, width - radius, height - radius * 2.0 + 1.0), AbsoluteLayoutFlags.None);
						Point position = this.IsLeft ? new Point(radius / 4.0, radius / 2.0) : new Point(width - radius - radius / 4.0, radius / 2.0);
						Image nozzle = this.CreateNozzle(radius);
						this.m_absoluteLayout.Children.Add(nozzle, position);
						// Removing and re-adding the label makes it the last child, so it is drawn
						// above the shapes added before it.
						this.m_absoluteLayout.Children.Remove(bodyLabel);
						double x = this.IsLeft ? (leftMargin / 2.0 + radius) : (leftMargin / 2.0 + radius - nozzle.Bounds.Width / 2.0);
						this.m_absoluteLayout.Children.Add(bodyLabel, new Point(x, radius / 2.0));
						// Cleared after the first call so that later rebuilds do not run the
						// callback again.
						if (this.m_loadEnd != null)
						{
							this.m_loadEnd();
							this.m_loadEnd = null;
						}
					});
				}
			};
			bodyLabel.HorizontalOptions = LayoutOptions.Center;
			this.m_absoluteLayout.Children.Add(bodyLabel, Point.Zero);
		}
		private Image CreateSector(double r, int rotation)
		{
			return new Image
			{
				Source = (this.IsLeft ? "sectorWhite.png" : "sectorLime.png"),
				Rotation = rotation,
				WidthRequest = r,
				HeightRequest = r
			};
		}
		private Image CreateNozzle(double r)
		{
			return new Image
			{
				Source = (this.IsLeft ? "nozzleWhite.png" : "nozzleLime.png"),
				WidthRequest = r,
				HeightRequest = r
			};
		}
		private readonly AbsoluteLayout m_absoluteLayout = new AbsoluteLayout();
		private static double m_maxWidth = 0.0;
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Balloon), null);
		public static readonly BindableProperty IconPosProperty = BindableProperty.Create("IconPos", typeof(SelroTia.Enum.IconPos), typeof(Balloon), SelroTia.Enum.IconPos.None);
	}
}
