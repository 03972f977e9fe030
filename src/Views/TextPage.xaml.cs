/*
 * Shows a page whose title and body text are given to the constructor.
 */
using SelroTia.Models;
using SelroTia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TextPage : ContentPage
	{

		public TextPage(string title, string text)
		{
			// Must run first, because it creates the TitleLabel and Text elements that the next
			// lines assign.
			InitializeComponent();
			TitleLabel.Text = title;
			Text.Text = text;
		}
	}
}
