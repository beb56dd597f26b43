/*
 * Renders a picker that shows placeholder styling when the first item is selected. Elements of
 * type CustomColoredPickerOld get their text colour set on creation and again after every property
 * change, so the base renderer's updates are overridden each time. If ShowUnderline is false, the
 * background is made transparent when the element is first set.
 */
using Android.Content;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomColoredPickerRendererOld : PickerRenderer
    {
        public CustomColoredPickerRendererOld(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> args)
        {
            base.OnElementChanged(args);

            if (Control == null)
            {
                return;
            }

            if (args.NewElement is CustomColoredPickerOld customColoredPicker)
            {
                SetValue(customColoredPicker);

                if (!customColoredPicker.ShowUnderline)
                {
                    Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null)
            {
                return;
            }
            // Expects the element to be a CustomColoredPickerOld. Any other type reaches SetValue
            // as null.
            SetValue(this.Element as CustomColoredPickerOld);
        }

        private void SetValue(CustomColoredPickerOld customColoredPicker)
        {
            // Index 0 is treated as "nothing chosen": it shows Placeholder in PlaceholderColor.
            // Any other index, including -1, uses TextColor and leaves the text to the base
            // renderer.
            if (customColoredPicker.SelectedIndex == 0)
            {
                Control.SetTextColor(customColoredPicker.PlaceholderColor.ToAndroid());
                Control.Text = customColoredPicker.Placeholder;
            }
            else
            {
                Control.SetTextColor(customColoredPicker.TextColor.ToAndroid());
            }
        }
    }
}
