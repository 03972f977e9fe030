/*
 * Shows one image full screen with pinch zoom up to 1.5x, panning, a double tap to reset, and a
 * close area that fades out a second after the page appears and toggles on tap. Pinch and pan
 * write Scale and Translation directly while running. When either gesture completes, Move clamps
 * the translation and stores it in the offset fields, which the next gesture starts from. A resize
 * of the image centres it vertically again.
 */
using System;
using SelroTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImagePage : ContentPage
	{
		/// <summary>
		/// Pinch updates that would go past this scale are dropped, not clamped.
		/// </summary>
		const double MAX_SCALE = 1.5;

		double m_offsetX;
		double m_offsetY;
		/// <summary>
		/// Changes only when a fade finishes.
		/// </summary>
		bool m_isShow = true;
		/// <summary>
		/// m_currentScale is the applied zoom; m_startScale is the zoom when the current pinch
		/// began.
		/// </summary>
		double m_currentScale = 1;
		double m_startScale = 1;

		/// <summary>
		/// Translation that centres the scaled image vertically in the page.
		/// </summary>
		double ImageDefaultY => (Height - MainImage.Height * MainImage.Scale) / 2;

		public ImagePage(ImageSource source)
		{
			InitializeComponent();
			BindingContext = new ImageViewModel(source);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Returning false makes the timer fire once.
			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				FadeTo(false, 1);
				return false;
			});
		}

		void OnImageSizeChanged(object sender, EventArgs e)
		{
			m_offsetY = MainImage.TranslationY = ImageDefaultY;
		}

		async void FadeTo(bool isShow, uint second)
		{
			// Stopping a running fade lets a tap mid-fade reverse from the current opacity.
			CloseArea.CancelAnimations();
			if (!m_isShow)
			{
				CloseArea.IsVisible = true;
			}
			// Duration scales with the opacity still to cover: fading in from 0.4 takes 1 * 1000 *
			// 0.6 = 600 ms, and fading out from 0.4 takes 400 ms.
			double opacity = 1;
			if (isShow)
			{
				opacity -= CloseArea.Opacity;
			}
			else
			{
				opacity = CloseArea.Opacity;
			}
			await CloseArea.FadeTo(isShow ? 1 : 0, (uint)(second * 1000 * opacity));
			if (!isShow)
			{
				CloseArea.IsVisible = false;
			}
			m_isShow = isShow;
		}

		async void OnCloseTapped(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}

		void OnTapped(object sender, EventArgs e)
		{
			FadeTo(!m_isShow, 1);
		}

		void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
		{
			switch (e.Status)
			{
				case GestureStatus.Started:
					// With the anchor at the top-left, Scale grows the image right and down, so
					// the translation in Running shifts it back toward the pinch point.
					m_startScale = MainImage.Scale;
					MainImage.AnchorX = 0;
					MainImage.AnchorY = 0;
					break;
				case GestureStatus.Running:
					{
						// The pinch factor is applied relative to the starting zoom and floored at
						// 1: from 1.0, a factor of 1.2 gives 1.2, and any result above MAX_SCALE
						// skips the update.
						double scale = Math.Max(1, m_currentScale + (e.Scale - 1) * m_startScale);
						if (MAX_SCALE < scale)
						{
							return;
						}
						m_currentScale = scale;
						// Calc touch point
						double x = (MainImage.X + m_offsetX) / Width;
						// x and y are the image's left and top edges as page fractions; moveX and
						// moveY give the pinch origin relative to them, rescaled by page size over
						// scaled image size.
						double scaleX = Width / (MainImage.Width * m_startScale);
						double moveX = (e.ScaleOrigin.X - x) * scaleX;
						double y = (MainImage.Y + m_offsetY) / Height;
						double scaleY = Height / (MainImage.Height * m_startScale);
						double moveY = (e.ScaleOrigin.Y - y) * scaleY;
						// Calc new image position
						double translateX = m_offsetX - moveX * MainImage.Width * (m_currentScale - m_startScale);
						double translateY = m_offsetY - moveY * MainImage.Height * (m_currentScale - m_startScale);
						// Transform
						MainImage.Scale = m_currentScale;
						MainImage.TranslationX = translateX;
						MainImage.TranslationY = translateY;
					}
					break;
				case GestureStatus.Completed:
					Move();
					break;
			}
		}

		void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			switch (e.StatusType)
			{
				case GestureStatus.Running:
					// Pan adds to the offsets saved by the last Move, so successive drags build on
					// each other.
					MainImage.TranslationX = e.TotalX + m_offsetX;
					MainImage.TranslationY = e.TotalY + m_offsetY;
					break;
				case GestureStatus.Completed:
					Move();
					break;
			}
		}

		void Move()
		{

			// Clamps each translation to between size * (1 - scale) and 0: at width 400 and scale
			// 1.5, X stays between -200 and 0, and at scale 1 only 0 is allowed.
			if (0 < MainImage.TranslationX)
			{
				MainImage.TranslationX = 0;
			}
			else
			{
				double x = MainImage.Width * (1 - m_currentScale);
				if (MainImage.TranslationX < x)
				{
					MainImage.TranslationX = x;
				}
			}

			if (0 < MainImage.TranslationY)
			{
				MainImage.TranslationY = 0;
			}
			else
			{
				double y = MainImage.Height * (1 - m_currentScale);
				if (MainImage.TranslationY < y)
				{
					MainImage.TranslationY = y;
				}
			}

			// The clamped values become the base for the next pan or pinch.
			m_offsetX = MainImage.TranslationX;
			m_offsetY = MainImage.TranslationY;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// The image is requested at the page's full size, and ImageDefaultY centres it within
			// that.
			MainImage.WidthRequest = width;
			MainImage.HeightRequest = height;
		}

		void OnDoubleTapped(object sender, EventArgs e)
		{
			// Restores zoom 1 and the same vertically centred position that a resize sets.
			m_currentScale = MainImage.Scale = 1;
			m_offsetX = MainImage.TranslationX = 0;
			m_offsetY = MainImage.TranslationY = ImageDefaultY;
		}
	}
}
