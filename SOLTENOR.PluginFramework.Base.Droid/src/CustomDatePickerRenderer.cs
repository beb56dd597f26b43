/*
 * Renders a date picker that can show no date. While NullableDate is empty it displays NullText in
 * PlaceholderColor, and otherwise the formatted date in TextColor. The text is refreshed on attach
 * and when the date, null text or placeholder colour change. Any focus change seeds the date from
 * DefaultDate when none is set.
 */
using System;
using System.ComponentModel;

using Android.Content;

using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomDatePicker), typeof(SOLTENOR.PluginFramework.Base.Droid.CustomDatePickerRenderer))]
namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomDatePickerRenderer : Xamarin.Forms.Platform.Android.DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);

            if (this.Control == null) return;
            if (!(e.NewElement is CustomDatePicker customDatePicker)) return;

            this.SetValue(customDatePicker);

            if (!customDatePicker.ShowUnderline)
            {
                this.Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (this.Control == null) return;
            if (!(this.Element is CustomDatePicker customDatePicker)) return;

            // Other property changes, Format and TextColor among them, are left to the base
            // renderer and do not re-run SetValue.
            switch (e.PropertyName)
            {
                case "NullableDate": this.SetValue(customDatePicker); break;
                case "NullText": this.SetValue(customDatePicker); break;
                case "PlaceholderColor": this.SetValue(customDatePicker); break;
                case "IsFocused": this.SetDefaultDate(customDatePicker); break;
            }
        }

        private void SetValue(CustomDatePicker customDatePicker)
        {
            // A present date is formatted with the element's Format string through
            // DateTime.ToString. A null NullText is shown as empty text.
            if (customDatePicker.NullableDate.HasValue)
            {
                // This is the date chosen

                this.Control.Text = customDatePicker.NullableDate.Value.ToString(customDatePicker.Format);
                this.Control.SetTextColor(customDatePicker.TextColor.ToAndroid());
            }
            else
            {
                // This is the placeholder

                this.Control.Text = customDatePicker.NullText ?? string.Empty;
                this.Control.SetTextColor(customDatePicker.PlaceholderColor.ToAndroid());
            }
        }

        private void SetDefaultDate(CustomDatePicker customDatePicker)
        {
            // Only an empty date with a non-blank DefaultDate is seeded, so a DefaultDate made
            // only of spaces is ignored and an existing date is never overwritten.
            if (customDatePicker.NullableDate == null
            && !string.IsNullOrWhiteSpace(customDatePicker.DefaultDate))
            {
                // Parsing uses the current culture. On failure a warning is logged and the date
                // stays empty, so the placeholder remains.
                if (DateTime.TryParse(customDatePicker.DefaultDate, out var dt))
                {
                    customDatePicker.NullableDate = dt;
                }
                else
                {
                    var ls = Soltenor.ResolveFirst<ILoggerService>();
                    ls.Log(LogLevel.Warning, "DEFAULT DATE TIME HAS BEEN PARSED INCORRECTLY");
                };
            }
        }
    }
}
