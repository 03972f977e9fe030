/*
 * Collects a user ID and inheriting code, checks that both are filled in, and passes them to
 * DataManager's DoInheriting. On success it confirms and returns to the previous page; a flag
 * ignores taps while a request is running.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroTia.Managers;
using SelroTia.Utils;

namespace SelroTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InheritingPage : ContentPage
	{
		/// <summary>
		/// Set while OnTappedOK awaits, so repeated taps return early.
		/// </summary>
		private bool m_isLock;

		public InheritingPage()
		{
			InitializeComponent();

			Title = TextExt.Get(Text.Inheriting);
			UserIDLabel.Text = TextExt.Get(Text.UserID);
			InheritingCodeLabel.Text = TextExt.Get(Text.InheritingCode);
		}

		private async void OnTappedOK(object sender, EventArgs e)
		{
			if(m_isLock)
			{
				return;
			}
			m_isLock = true;
			var code = Code.Text;
			uint userID;
			// Text that is empty or not a number leaves userID at 0, which the next check reports.
			uint.TryParse(UserID.Text, out userID);
			if (userID == 0)
			{
				await DisplayAlert(TextExt.Get(Text.Error), TextExt.Get(Text.InputUserID), TextExt.Get(Text.OK));
			}else if(string.IsNullOrEmpty(code))
			{
				await DisplayAlert(TextExt.Get(Text.Error), TextExt.Get(Text.InputInheritingCode), TextExt.Get(Text.OK));
			}
			else if(await DataManager.Inst.DoInheriting(userID, code))
			{
				await DisplayAlert(TextExt.Get(Text.Confirm), TextExt.Get(Text.TakeOverComplete), TextExt.Get(Text.OK));
				await Navigation.PopAsync();
			}
			// Reached on every completed path, including a false result from DoInheriting, so the
			// button works again.
			m_isLock = false;
		}
	}
}
