/*
 * Tabbed main page that, on first appearance, registers its three tab pages as DataManager
 * listeners, refreshes them, then logs in.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroTia.Utils;
using SelroTia.Managers;

namespace SelroTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : TabbedPage
	{
		/// <summary>
		/// OnAppearing runs each time the page shows, so this keeps the setup to once.
		/// </summary>
		private bool m_isLoad;

		public MainPage()
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			if (m_isLoad)
			{
				return;
			}
			m_isLoad = true;
			DataManager.Inst.AddListener(ChatListPage);
			DataManager.Inst.AddListener(AlbumPage);
			DataManager.Inst.AddListener(MyPage);
			ChatListPage.OnUpdateUI();
			AlbumPage.OnUpdateUI();
			MyPage.OnUpdateUI();

			// Called after the listeners are registered and drawn.
			await DataManager.Inst.Login();
		}
	}
}
