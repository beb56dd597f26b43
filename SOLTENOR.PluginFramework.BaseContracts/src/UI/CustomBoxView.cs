/*
 * Adds a bindable UpperCornerRadius to BoxView, with a default of 0.0, a double literal that
 * matches the double property type as BindableProperty requires.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>Box view with rounded corners of UpperCornerRadius (in dip).</summary>
    public class CustomBoxView : BoxView
    {
        public static readonly BindableProperty UpperCornerRadiusProperty = BindableProperty.Create(nameof(UpperCornerRadius), typeof(double), typeof(CustomBoxView), 0.0);

        public double UpperCornerRadius
        {
            get { return (double)GetValue(UpperCornerRadiusProperty); }
            set { SetValue(UpperCornerRadiusProperty, value); }
        }
    }
}
