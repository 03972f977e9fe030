/*
 * Shows the purchased images from the shared data manager as a three-column grid, where tapping an
 * image opens it on an image page. OnUpdateData rebuilds the grid and toggles the empty message,
 * and OnUpdateUI sets the localized texts.
 */
using SelroTia.Managers;
using SelroTia.Utils;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlbumPage : ContentPage, IDataManager
	{
		public AlbumPage()
		{
			InitializeComponent();
		}

		public void OnUpdateData()
		{
			EmptyText.IsVisible = Managers.DataManager.Inst.BuyImages == null || Managers.DataManager.Inst.BuyImages.Length == 0;
			ScrollView.IsVisible = !EmptyText.IsVisible;

			grid.Children.Clear();
			grid.RowDefinitions.Clear();

			if (Managers.DataManager.Inst.BuyImages != null)
			{
				// Images load asynchronously on the main thread, so the grid may fill after
				// OnUpdateData returns.
				Device.BeginInvokeOnMainThread(async () =>
				{
					// Each cell is a third of the screen width minus 16, so a width of 360 gives
					// 104.
					var width = CommonUtil.Width / 3 - 16;
					int x = 0;
					int y = 0;

					foreach (var id in Managers.DataManager.Inst.BuyImages)
					{
						var source = await CommonUtil.CreateImageSource(id);
						var image = new Image()
						{
							Source = source,
							Aspect = Aspect.AspectFit,
							WidthRequest = width,
						};
						var tapRecognizer = new TapGestureRecognizer();
						tapRecognizer.Tapped += async (sender, even) =>
						{
							// 多重起動対策
							if (CommonUtil.IsPage<ImagePage>())
							{
								return;
							}
							var _source = await CommonUtil.CreateImageSource(id);
							await Navigation.PushAsync(new ImagePage(_source));
						};
						image.GestureRecognizers.Add(tapRecognizer);

						// After every third image the column wraps to 0 and a row is added, so
						// five images use rows 0 and 1.
						if (x == 3)
						{
							x = 0;
							++y;
						}

						if (x == 0)
						{
							grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
						}

						grid.Children.Add(image, x++, y);
					}
				});
			}
		}

		public void OnUpdateStart()
		{
		}

		public void OnUpdateUI()
		{
			Title = Text.Album.Get();
			EmptyText.Text = Text.AlbumEmpty.Get();
		}
	}
}
