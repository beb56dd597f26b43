/*
 * Android renderer for a custom progress bar that tints the native bar with the element's BarColor
 * and stretches it vertically. The tint is applied once when an element is attached and again
 * whenever BarColor changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

namespace SOLTENOR.Plugin.GartaRen.Droid
{
    public class CustomProgressBarRenderer : ProgressBarRenderer
    {
        public CustomProgressBarRenderer()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged(e);
            // A null new element means the renderer is being detached, so no native setup is done.
            if (e.NewElement == null)
            {
                //Treat as Dispose
                return;
            }
            //Called when the view is set - Forms Control Passed in
            //Note: Do one off setup here
            if (Control != null)
            {
                UpdateBarColor();

                // A ScaleY of 3 triples the drawn height of the native bar around its pivot
                // without changing its layout size.
                Control.ScaleY = 3;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CustomProgressBar.BarColorProperty.PropertyName)
            {
                UpdateBarColor();
            }
        }

        private void UpdateBarColor()
        {
            // Element is expected to be a CustomProgressBar, and Control must already exist, since
            // both drawables are read from it.
            var ele = Element as CustomProgressBar;

            // SrcIn keeps each drawable's shape and alpha but replaces its colour, so both the
            // spinning and the determinate forms show BarColor.
            Control.IndeterminateDrawable.SetColorFilter(ele.BarColor.ToAndroid(), PorterDuff.Mode.SrcIn);

            Control.ProgressDrawable.SetColorFilter(ele.BarColor.ToAndroid(), PorterDuff.Mode.SrcIn);
        }
    }
}
