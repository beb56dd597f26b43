/*
 * Customises the Android view behind the custom picker element with an asset font, a hint colour,
 * an optional icon on the right and optional removal of the underline. OnElementChanged applies
 * all of these once when the element is attached. OnElementPropertyChanged reapplies only the one
 * that changed, through the same Set helpers, so both paths produce the same result. The icon is
 * loaded asynchronously by GetBitmapSource, scaled to the control's measured height and placed in
 * the right compound-drawable slot.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        /// <summary>
        /// Used for font assets and for image loading in GetBitmap.
        /// </summary>
        private Context context;
        /// <summary>
        /// Resolved on first use and cached in _logger.
        /// </summary>
        ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        ILoggerService _logger;

        public CustomPickerRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            var customPicker = e.NewElement as SOLTENORCustomPicker;

            // Only SOLTENORCustomPicker elements are customised; the stock underline is kept
            // unless ShowUnderline is false.
            if (customPicker != null && Control != null)
            {
                SetCustomFont(customPicker);
                SetPlaceholderColor(customPicker);
                SetIconSource(customPicker);

                // ShowUnderline is read only here and not on later property changes; when it is
                // false the background becomes transparent.
                if (!customPicker.ShowUnderline)
                    Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Uses the renderer's current Element rather than sender, and requires Control to
            // exist, because every helper below writes to Control.
            var customPicker = this.Element as SOLTENORCustomPicker;

            if (customPicker != null && Control != null)
            {
                // Names are matched as literal strings. Only PlaceholderColor, CustomFont,
                // IconSource and IsIconVisible trigger a helper; any other property is left to the
                // base renderer.
                switch (e.PropertyName)
                {
                    case "PlaceholderColor":
                        SetPlaceholderColor(customPicker);
                        break;
                    case "CustomFont":
                        SetCustomFont(customPicker);
                        break;
                    case "IconSource":
                        SetIconSource(customPicker);
                        break;
                    case "IsIconVisible":
                        SetIconVisible(customPicker);
                        break;
                }
            }
        }

        private void SetPlaceholderColor(SOLTENORCustomPicker picker)
        {
            // The Forms colour is converted to an Android colour and used as the hint text colour.
            Control.SetHintTextColor(picker.PlaceholderColor.ToAndroid());
        }

        private void SetCustomFont(SOLTENORCustomPicker picker)
        {
            if (picker.CustomFontStyle != null)
            {
                try
                {
                    // The asset path is Fonts/ plus the first two CustomFontStyle entries
                    // concatenated; a failure is logged and the previous typeface stays.
                    Typeface tf = Typeface.CreateFromAsset(context.Assets, "Fonts/" + picker.CustomFontStyle[0] + 
                                    picker.CustomFontStyle[1]);

                    Control.Typeface = tf;
                }
                catch (System.Exception exc)
                {
                    Logger.Print("Could not get typeface because " + exc.Message);
                }
            }
        }

        private void SetIconSource(SOLTENORCustomPicker picker)
        {
            // When IsIconVisible is false a new IconSource is not loaded here. It is loaded later
            // by SetIconVisible when the icon is turned on.
            if (picker.IsIconVisible)
                GetBitmapSource(picker.IconSource.Setters[0].Value as StreamImageSource);
        }

        private void SetIconVisible(SOLTENORCustomPicker picker)
        {
            // Turning the icon on reloads it from the first setter of IconSource. Turning it off
            // clears all four compound-drawable slots.
            if (picker.IsIconVisible)
            {
                GetBitmapSource(picker.IconSource.Setters[0].Value as StreamImageSource);
            }

            else
            {
                Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                Control.RefreshDrawableState();
            }
        }

        /// <summary>
        /// Because this is async void, callers carry on at once and the icon appears only when
        /// loading completes.
        /// </summary>
        private async void GetBitmapSource(StreamImageSource source)
        {
            try
            {
                Bitmap bitmap = await GetBitmap(source);
                // Scaled to a square of the measured height, so an 80-pixel-tall picker gets an 80
                // by 80 icon in the right slot.
                var img = Bitmap.CreateScaledBitmap(bitmap, Control.MeasuredHeight, Control.MeasuredHeight, false);                              

                Drawable drawable = new BitmapDrawable(Resources, img);
                Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, drawable, null);
                Control.CompoundDrawablePadding = 0;
                Control.RefreshDrawableState();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// A fresh StreamImagesourceHandler loads the stream source into a Bitmap using the stored
        /// context.
        /// </summary>
        private Task<Bitmap> GetBitmap(ImageSource image)
        {
            return new StreamImagesourceHandler().LoadImageAsync(image, context);
        }


    }
}
