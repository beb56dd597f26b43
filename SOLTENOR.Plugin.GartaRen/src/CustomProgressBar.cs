/*
 * Adds a one-way bindable BarColor to the Xamarin.Forms progress bar, defaulting to the default
 * Color.
 */
using Xamarin.Forms;

namespace SOLTENOR.Plugin.GartaRen
{
	public class CustomProgressBar : ProgressBar
	{

		public static BindableProperty BarColorProperty = BindableProperty.Create<CustomProgressBar, Color>(p => p.BarColor, default(Color), BindingMode.OneWay);
		public Color BarColor
		{
			get { return (Color)GetValue(BarColorProperty); }
			set { SetValue(BarColorProperty, value); }
		}
	}
}
