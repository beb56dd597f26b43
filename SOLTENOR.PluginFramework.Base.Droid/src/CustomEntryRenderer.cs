/*
 * Customises the Android text box behind the custom entry element when that element is attached,
 * reading its properties once at that point. It applies an asset font, an optional icon on the
 * right, and either a tinted underline, a plain background colour or a transparent background. The
 * icon loads asynchronously: GetBitmapSource awaits SetIconAsync, which awaits GetBitmap, so
 * OnElementChanged returns before the icon is drawn. Font and icon failures go to the logger.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        private Context context;
        /// <summary>
        /// Copied from the element in OnElementChanged; this renderer does not reread it when the
        /// element later changes.
        /// </summary>
        public bool _isIconVisible;

        public CustomEntryRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        /// <summary>
        /// Unscaled bitmap from the most recent icon load; SetIconAsync draws a square copy of it,
        /// not the bitmap itself.
        /// </summary>
        public Bitmap _bitmap { get; set; }
        /// <summary>
        /// Resolved on first use and cached in _logger, so later calls reuse the same instance.
        /// </summary>
        ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        ILoggerService _logger;

        /// <summary>
        /// Only SOLTENORCustomEntry elements are customised, and only once the native control
        /// exists.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            var textBox = e.NewElement as SOLTENORCustomEntry;

            if (Control != null && textBox != null)
            {
                var s = textBox.IconSource;
                _isIconVisible = textBox.IsIconVisible;

                // Only the value of the first setter in IconSource is used, and the as cast turns
                // any value that is not a StreamImageSource into null before loading.
                if (_isIconVisible)
                    GetBitmapSource(s.Setters[0].Value as StreamImageSource);

                if (textBox.CustomFontStyle != null)
                {
                    TextView label = Control;

                    try
                    {
                        // The asset path is Fonts/ plus the first two CustomFontStyle entries
                        // joined, so "Name" and ".ttf" give Fonts/Name.ttf; a missing asset
                        // throws, is logged, and leaves the current typeface.
                        Typeface tf = Typeface.CreateFromAsset(context.Assets, "Fonts/" + textBox.CustomFontStyle[0] + textBox.CustomFontStyle[1]);
                        label.Typeface = tf;

                    }
                    catch (System.Exception exc)
                    {
                        Logger.Print("Could not get typeface because " + exc.Message);
                    }

                }

                // ShowUnderline false gives a transparent background, which hides the underline.
                if (textBox.ShowUnderline)
                {
                    if (textBox.UnderlineColor != Xamarin.Forms.Color.Default)
                    {

                        // The background is cloned from its constant state and mutated, so the
                        // colour filter tints only this control and not other views sharing that
                        // drawable state.
                        var layer = Control.Background.GetConstantState().NewDrawable();
                        layer.Mutate();
                        // SrcAtop paints the colour only where the background already has pixels,
                        // so the underline keeps its shape.
                        layer.SetColorFilter(textBox.UnderlineColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                        Control.SetBackground(layer);
                    }
                    else
                    {
                        // With the default underline colour, the element's own background colour
                        // replaces the native background.
                        Control.SetBackgroundColor(textBox.BackgroundColor.ToAndroid());
                    }

                }
                else
                    Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        private Task<Bitmap> GetBitmap(ImageSource image)
        {
            // A new StreamImagesourceHandler is created on each call to turn the stream source
            // into a Bitmap, using the stored context.
            return new StreamImagesourceHandler().LoadImageAsync(image, context);
        }

        /// <summary>
        /// This is fire-and-forget, so the icon appears after loading finishes, and any exception
        /// is logged here.
        /// </summary>
        private async void GetBitmapSource(StreamImageSource source)
        {
            try
            {
                await SetIconAsync(source);
            }
            catch (System.Exception exc)
            {
                Logger.Print("Could not set icon because " + exc.Message);
            }
        }

        private async Task SetIconAsync(StreamImageSource source)
        {
            // The load can finish after the control is gone or before it has been measured. In
            // those cases the bitmap is stored but no icon is drawn.
            _bitmap = await GetBitmap(source);

            if (_bitmap == null || Control == null || Control.MeasuredHeight <= 0)
                return;

            // Scaled to a square whose side is the measured height, so a 96-pixel-tall box gets a
            // 96 by 96 icon.
            Bitmap bitmap = Bitmap.CreateScaledBitmap(_bitmap, Control.MeasuredHeight, Control.MeasuredHeight, false);
            Drawable drawable = new BitmapDrawable(Resources, bitmap);

            // The icon goes in the right slot; the left, top and bottom slots are set to null.
            Control.SetCompoundDrawablesWithIntrinsicBounds(null, null, drawable, null);
            Control.CompoundDrawablePadding = 0;
            Control.RefreshDrawableState();
        }
    }
}
