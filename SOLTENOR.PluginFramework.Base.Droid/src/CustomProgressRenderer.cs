/*
 * Replaces the progress drawable of Forms custom progress bars with the app's drawable resource
 * named custom_progressbar_style.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;

using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SOLTENORCustomProgress), typeof(SOLTENOR.PluginFramework.Base.Droid.CustomProgressRenderer))]
namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomProgressRenderer : ProgressBarRenderer
    {
        private Context localContext;

        Drawable _progressBarStyle;

        public CustomProgressRenderer(Context context) : base(context) => localContext = context;

        public Drawable ProgressBarStyle
        {
            get
            {
                if (_progressBarStyle == null)
                {
                    // Looked up by name at run time and cached per renderer. GetIdentifier gives 0
                    // when the app defines no such drawable, and loading id 0 throws a
                    // resource-not-found exception.
                    var fileId = Resources.GetIdentifier("custom_progressbar_style", "drawable", localContext.PackageName);
                    _progressBarStyle = Resources.GetDrawable(fileId, localContext.Theme);
                }
                return _progressBarStyle;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {

                // Tiled, so bitmap pieces of the drawable repeat along the bar instead of
                // stretching.
                Control.SetProgressDrawableTiled(ProgressBarStyle);
            }
        }
    }
}
