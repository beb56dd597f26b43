/*
 * Renders the coloured picker so that index 0 acts as a placeholder, shown as the Placeholder text
 * in PlaceholderColor. Any other selection uses TextColor, and the native underline can be hidden.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;

using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomColoredPicker), typeof(SOLTENOR.PluginFramework.Base.Droid.CustomColoredPickerRenderer))]
namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomColoredPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        public CustomColoredPickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            if (this.Control == null) return;
            if (!(e.NewElement is CustomColoredPicker customColoredPicker)) return;
            // Colours are applied once on attach and again after every property change, so they
            // follow later edits to the element.
            this.SetValue(customColoredPicker);

            if (!customColoredPicker.ShowUnderline)
            {
                // A transparent background removes the native underline, which the edit text draws
                // as part of its background.
                this.Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs after the base handler, so the placeholder rule overwrites any text and colour
            // the base renderer has just set.
            base.OnElementPropertyChanged(sender, e);

            if (this.Control == null) return;
            SetValue(this.Element as CustomColoredPicker);
        }

        private void SetValue(CustomColoredPicker customColoredPicker)
        {
            if (customColoredPicker.SelectedIndex == 0)
            {
                this.Control.SetTextColor(customColoredPicker.PlaceholderColor.ToAndroid());
                this.Control.Text = customColoredPicker.Placeholder;
            }
            else this.Control.SetTextColor(customColoredPicker.TextColor.ToAndroid());
        }
    }
}
