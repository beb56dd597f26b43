/*
 * Replaces the native SeekBar's track and thumb with named drawables from the app package. Each
 * drawable is looked up on the first read of its property and cached in a field, and
 * OnElementChanged applies both once the native control exists.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Android.Widget;
using Xamarin.Forms.Platform.Android;



namespace NorroLix.Droid
{
    public class NorroLixCustomSliderRenderer : SliderRenderer
    {
        /// <summary>
        /// Saved by the constructor for the package name and theme that both drawable lookups need.
        /// </summary>
        Context localContext;
        private Drawable _sliderStyle;
        private Drawable _sliderThumbStyle;

        public NorroLixCustomSliderRenderer(Context context) : base(context)
        {
            localContext = context;
        }

        
        public Drawable SliderStyle
        {
            get
            {
                if (_sliderStyle == null)
                {
                    // GetIdentifier gives 0 if no drawable of this name is in the package, and
                    // GetDrawable then throws.
                    var resourceID = Resources.GetIdentifier("custom_slider_style", "drawable", localContext.PackageName);
                    _sliderStyle = Resources.GetDrawable(resourceID, localContext.Theme);
                }

                return _sliderStyle;
            }
        }

        public Drawable SliderThumbStyle
        {
            get
            {
                if (_sliderThumbStyle == null)
                {
                    var resourceID = Resources.GetIdentifier("custom_slider_thumb", "drawable", localContext.PackageName);
                    _sliderThumbStyle = Resources.GetDrawable(resourceID, localContext.Theme);
                }

                return _sliderThumbStyle;
            }
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            
            if (Control != null)
            {
                // Runs on each element change; later calls reuse the cached drawables instead of
                // looking them up again.
                Control.SetProgressDrawableTiled(SliderStyle);
                Control.SetThumb(SliderThumbStyle);
            }
        }
    }
}
