/*
 * Reveals an array of chat items one at a time inside a scroll view, each tap adding the next
 * item's layout and, after the last, an end marker. A load flag, set in Next and cleared in
 * OnLoadEnd after scrolling, keeps taps from adding items while one is still loading. Item layouts
 * also send image taps to a full-screen viewer and purchase taps to a buy dialog that checks
 * coins.
 */
using System;
using SelroTia.Forms;
using SelroTia.Managers;
using SelroTia.Models;
using SelroTia.Utils;
using SelroTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChatPage : ContentPage
	{
		private readonly ChatViewModel m_viewModel;
		private readonly ChatItem[] m_items;
		/// <summary>
		/// Index of the next item to show; it goes one past the array length once the end marker is
		/// added.
		/// </summary>
		int m_index;
		/// <summary>
		/// Set from the start of Next until OnLoadEnd has scrolled; while set, taps are ignored.
		/// </summary>
		bool m_isLoad;
		bool m_showDialog;

		public ChatPage(ChatItem[] items)
		{
			m_items = items;
			InitializeComponent();
			BindingContext = m_viewModel = new ChatViewModel(items);
			Next();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The height when the page appears is the reference: growth past it becomes an equal
			// bottom margin, and the margin is cleared when the view shrinks below it.
			var height = ScrollView.Height;
			ScrollView.SizeChanged += (sender, args) =>
			{
				if (height < ScrollView.Height)
				{
					ScrollView.Margin = new Thickness(0, 0, 0, ScrollView.Height - height);
				}
				else if (ScrollView.Height < height)
				{
					ScrollView.Margin = new Thickness(0);
				}
			};
		}

		void OnTapped(object view, EventArgs e)
		{
			Next();
		}

		void Next()
		{
			// An index past the length means the marker is already shown; an index equal to the
			// length adds the marker and steps the index past it, blocking later calls.
			if (m_items.Length < m_index || m_isLoad)
			{
				return;
			}
			m_isLoad = true;
			OneChatLayout layout = null;
			if (m_items.Length == m_index)
			{
				m_index++;
				Label label = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					TextColor = Color.Black,
					Text = "--END--",
					HorizontalOptions = LayoutOptions.Center,
					Margin = new Thickness(0, 8, 0, 0)
				};
				ScrollContent.Children.Add(label);
				// The marker needs no loading, so the scroll and flag reset run at once.
				OnLoadEnd();
				return;
			}

			// OnLoadEnd is passed to the layout, so m_isLoad stays set until that runs.
			layout = new OneChatLayout(m_items[m_index++], OnLoadEnd)
			{
				OnTapped = Next,
				OnTappedImage = OnTapImage,
				OnTappedBuyImage = OnTappedBuyImage,
				Margin = new Thickness(0, 8, 0, 0)
			};
			ScrollContent.Children.Add(layout);
		}

		void OnLoadEnd()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				// Scrolls without animation before clearing the flag, so the next tap comes after
				// the view has moved.
				await ScrollView.ScrollToAsync(ScrollContent, ScrollToPosition.MakeVisible, false);
				m_isLoad = false;
			});
		}

		async void OnTapImage(Models.Image image)
		{
			if (CommonUtil.IsPage<ImagePage>())
			{
				return;
			}
			await Navigation.PushAsync(new ImagePage(await image.GetSource()));
		}

		async void OnTappedBuyImage(uint id)
		{
			if (m_showDialog)
			{
				return;
			}
			m_showDialog = true;
			// Coins left after buying: 3 coins and a price of 5 give -2, so the shortfall alert
			// shows 2 and offers the shop; 8 coins give 3, shown with 8 in the buy alert.
			int coin = (int)(DataManager.Inst.Coin - DataManager.Inst.ImagePrice);
			if (coin < 0)
			{
				if (await DisplayAlert(TextExt.Get(Text.Confirm), TextExt.Get(Text.InsufficientCoin, Math.Abs(coin), Text.Sheet), TextExt.Get(Text.OK), TextExt.Get(Text.Cancel)))
				{
					await Navigation.PushAsync(new ShopPage());
				}
			}
			else if (await DisplayAlert(TextExt.Get(Text.Confirm), TextExt.Get(Text.BuyImage, DataManager.Inst.Coin, coin, Text.Sheet), TextExt.Get(Text.OK), TextExt.Get(Text.Cancel)))
			{
				if (await DataManager.Inst.DoPurchaseImage(id))
				{
					await DisplayAlert(TextExt.Get(Text.Confirm), TextExt.Get(Text.PurchaseSuccess), TextExt.Get(Text.OK));
				}
			}
			// Cleared once the dialogs close so the next purchase tap can open one again.
			m_showDialog = false;
		}
	}
}
