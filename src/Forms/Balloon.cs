using System;
using SelroTia.Enum;
using SelroTia.Utils;
using Xamarin.Forms;
namespace SelroTia.Forms
{
	internal class Balloon : ContentView
	{
		private Action m_loadEnd;
		public static double MAX_WIDTH
		{
			get
			{
				bool flag = Balloon.m_maxWidth == 0.0;
				if (flag)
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
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			bool flag = propertyName == "Text";
			if (flag)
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
				return (SelroTia.Enum.IconPos)base.GetValue(Balloon.property);
			}
			set
			{
				base.SetValue(Balloon.property, value);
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
			double namedSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 5.0;
			double num = namedSize - 5.0;
			double num2 = this.IsLeft ? namedSize : 0.0;
			double num3 = this.IsLeft ? 0.0 : namedSize;
			Label bodyLabel = new Label
			{
				LineBreakMode = LineBreakMode.CharacterWrap,
				TextColor = Color.Black,
				FontSize = num,
				MinimumWidthRequest = num,
				Text = this.Text
			};
			bodyLabel.SizeChanged += delegate(object sender, EventArgs e)
			{
				bool flag = Balloon.MAX_WIDTH < bodyLabel.Width;
				if (flag)
				{
					bodyLabel.WidthRequest = Balloon.MAX_WIDTH;
				}
				else
				{
					double num4 = bodyLabel.Width + namedSize * 2.0;
					double num5 = bodyLabel.Height + namedSize;
					bool flag2 = num4 < 54.0;
					if (flag2)
					{
						num4 = 54.0;
					}
					Console.WriteLine(num4);
					bool flag3 = num5 < 37.0;
					if (flag3)
					{
						num5 = 37.0;
					}
					Device.BeginInvokeOnMainThread(delegate
					{
						this.m_absoluteLayout.Children.Clear();
						this.m_absoluteLayout.Children.Add(this.CreateSector(namedSize, 0), new Point(num2, 0.0));
						this.m_absoluteLayout.Children.Add(this.CreateSector(namedSize, 90), new Point(num4 - namedSize - num3, 0.0));
						this.m_absoluteLayout.Children.Add(this.CreateSector(namedSize, 180), new Point(num4 - namedSize - num3, num5 - namedSize));
						this.m_absoluteLayout.Children.Add(this.CreateSector(namedSize, 270), new Point(num2, num5 - namedSize));
						Color color = this.IsLeft ? Color.White : Color.Lime;
						BoxView content = new BoxView
						{
							Color = color
						};
						this.m_absoluteLayout.Children.Add(content, new Rectangle(num2 + namedSize - 1.0, 0.0, num4 - namedSize * 3.0 + 1.0, num5), AbsoluteLayoutFlags.None);
						BoxView content2 = new BoxView
						{
							Color = color
						};
						this.m_absoluteLayout.Children.Add(content2, new Rectangle(num2, namedSize - 1.0, num4 - namedSize, num5 - namedSize * 2.0 + 1.0), AbsoluteLayoutFlags.None);
						Point position = this.IsLeft ? new Point(namedSize / 4.0, namedSize / 2.0) : new Point(num4 - namedSize - namedSize / 4.0, namedSize / 2.0);
						Image image = this.CreateNozzle(namedSize);
						this.m_absoluteLayout.Children.Add(image, position);
						this.m_absoluteLayout.Children.Remove(bodyLabel);
						double x = this.IsLeft ? (num2 / 2.0 + namedSize) : (num2 / 2.0 + namedSize - image.Bounds.Width / 2.0);
						this.m_absoluteLayout.Children.Add(bodyLabel, new Point(x, namedSize / 2.0));
						bool flag4 = this.m_loadEnd != null;
						if (flag4)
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
			Image result = new Image
			{
				Source = (this.IsLeft ? "sectorWhite.png" : "sectorLime.png"),
				Rotation = rotation,
				WidthRequest = r,
				HeightRequest = r
			};
			return result;
		}
		private Image CreateNozzle(double r)
		{
			Image result = new Image
			{
				Source = (this.IsLeft ? "nozzleWhite.png" : "nozzleLime.png"),
				WidthRequest = r,
				HeightRequest = r
			};
			return result;
		}
		private readonly AbsoluteLayout m_absoluteLayout = new AbsoluteLayout();
		private static double m_maxWidth = 0.0;
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Balloon), null, BindingMode.OneWay, null, null, null, null, null);
		public static readonly BindableProperty property = BindableProperty.Create("IconPos", typeof(SelroTia.Enum.IconPos), typeof(Balloon), SelroTia.Enum.IconPos.None, BindingMode.OneWay, null, null, null, null, null);
	}
}
