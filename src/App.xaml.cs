/*
 * Starts the app with a navigation stack rooted at MainPage, initializes push handling, and gives
 * each Language value a display name.
 */
using SelroTia.Utils;
using SelroTia.Views;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroTia
{
	public partial class App : Application
	{
		public App()
		{
			InitializeComponent();
			MainPage = new NavigationPage(new MainPage());
			PushUtil.Initialize();
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}
	}

	static class LanguageEx
	{
		public static string Name(this Language self)
		{
			switch (self)
			{
				case Language.Japanese: return "日本語";
				case Language.Chinese: return "繁體中文";
			}
			// Any language without a case gets an empty name.
			return string.Empty;
		}
	}
}
