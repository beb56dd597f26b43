/*
 * Renders a picker with black text, an optional asset font and an optional icon at its end.
 * OnElementChanged applies these settings for SOLTENORCustomPickerOld elements. The icon is loaded
 * asynchronously from the first setter of IconSource, then scaled and attached as the right
 * compound drawable once loading finishes. Font failures are logged through a logger that is
 * resolved lazily.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Picker = Xamarin.Forms.Picker;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomPickerRendererOld : PickerRenderer
    {
        Context context;
        public bool _isIconVisible;
        /// <summary>
        /// Holds the unscaled bitmap from the most recent icon load.
        /// </summary>
        public Android.Graphics.Bitmap _bitmap { get; set; }

        ILoggerService _logger;
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());

        public CustomPickerRendererOld(Context context) : base(context) { this.context = context; }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            var custom = e.NewElement as SOLTENORCustomPickerOld;

            if (Control != null && custom != null)
            {

                var iconSource = custom.IconSource;
                _isIconVisible = custom.IsIconVisible;

                if (_isIconVisible)
                {
                    // The first setter's value must be a StreamImageSource, otherwise null is
                    // passed to the loader.
                    GetBitmapSource(iconSource.Setters[0].Value as StreamImageSource);
                }

                Control.SetTextColor(Android.Graphics.Color.Black);
                if (!custom.ShowUnderline)
                    Control.SetBackgroundColor(custom.BackgroundColor.ToAndroid());

                if (custom.CustomFontStyle != null)
                {
                    try
                    {
                        // Path is "Fonts/" plus the first two style entries. A missing asset is
                        // logged and the default typeface stays.
                        Android.Graphics.Typeface newFont = Android.Graphics.Typeface.CreateFromAsset(context.Assets, "Fonts/" + custom.CustomFontStyle[0] + custom.CustomFontStyle[1]);
                        Control.Typeface = newFont;
                    }
                    catch (Exception e1)
                    {
                        Logger.Print("Could not get typeface because " + e1.Message);
                    }
                }

                if (!custom.ShowUnderline)
                {
                    Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                }
            }
        }

        private System.Threading.Tasks.Task<Android.Graphics.Bitmap> GetBitmap(ImageSource image)
        {
            return new StreamImagesourceHandler().LoadImageAsync(image, context);
        }

        /// <summary>
        /// async void: the caller does not wait, and the icon appears after OnElementChanged has
        /// returned.
        /// </summary>
        private async void GetBitmapSource(StreamImageSource source)
        {
            _bitmap = await GetBitmap(source);
            if (_bitmap == null || Control == null)
                return;

            // Scaled to a square the size of the control height, so the icon matches the field
            // height; before the control is measured, the bitmap's own height is used.
            int size = Control.MeasuredHeight > 0 ? Control.MeasuredHeight : _bitmap.Height;
            Android.Graphics.Bitmap bitmapResized = Android.Graphics.Bitmap.CreateScaledBitmap(_bitmap, size, size, false);
            Drawable icon1 = new BitmapDrawable(this.Resources, bitmapResized);

            // Placed in the end (right) slot with no padding from the text.
            Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, icon1, null);
            Control.CompoundDrawablePadding = 0;
            Control.RefreshDrawableState();
        }
    }
}
