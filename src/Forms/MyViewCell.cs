/*
 * Cell with a bindable SelectedBackgroundColor property that defaults to Color.Default. Nothing in
 * this file reads the property.
 */
using Xamarin.Forms;
namespace SelroTia.Forms
{
	public class MyViewCell : ViewCell
	{
		public Color SelectedBackgroundColor
		{
			get
			{
				return (Color)base.GetValue(MyViewCell.SelectedBackgroundColorProperty);
			}
			set
			{
				base.SetValue(MyViewCell.SelectedBackgroundColorProperty, value);
			}
		}
		public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(MyViewCell), Color.Default);
	}
}
