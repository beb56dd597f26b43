/*
 * Renders the custom progress bar as a native Android horizontal ProgressBar. On first attach it
 * scales the element's Progress by 100 into the native integer progress and tints the drawable
 * with ProgressColor. Later Progress changes are copied the same way. It also records the
 * enclosing Xamarin.Forms page by walking up the element's parents.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Widget;
using Android.Content.PM;
using Android.Animation;
using Android.Content;
using Android.Views;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomProgressBarRenderer : ViewRenderer<SOLTENORCustomProgressBar, Android.Widget.ProgressBar>
    {
        Page page;
        Context context;

        public CustomProgressBarRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        public CustomProgressBarRenderer() : base(null)
        {
            // Only the Context constructor may create this renderer; the parameterless one always
            // throws.
            throw new Exception("Default constructor of CustomProgressBarRenderer called : This constructor should never be used");
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SOLTENORCustomProgressBar> e)
        {
            base.OnElementChanged(e);
            // Setup runs only on the first attach, when there is no old element and a new one
            // exists.
            if (e.OldElement != null || Element == null)
                return;
            
            page = GetContainingPage(e.NewElement);

            // Progress is multiplied by 100 and rounded by Convert.ToInt32, so 0.5 becomes 50 and
            // 0.257 becomes 26.
            var progressBar = new Android.Widget.ProgressBar(context, null, Android.Resource.Attribute.ProgressBarStyleHorizontal) { Progress = Convert.ToInt32(Element.Progress * 100) };
            // SrcIn keeps the drawable's shape but replaces its colour with ProgressColor.
            progressBar.ProgressDrawable.SetColorFilter(Element.ProgressColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);          
            
            SetNativeControl(progressBar);
        }

        private void CarouselPage_Disappearing(object sender, EventArgs e)
        {
            this.Dispose();
            page.Disappearing -= CarouselPage_Disappearing;

            GC.Collect();
        }

        private Page GetContainingPage(Element element)
        {
            var parent = element.Parent;

            // Recursion climbs until the parent is a Page, e.g. a bar in a StackLayout inside a
            // ContentPage skips the StackLayout and returns the ContentPage.
            if (typeof(Page).IsAssignableFrom(parent.GetType()))
            {
                return (Page)parent;
            }

            return GetContainingPage(parent);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only a Progress change reaches the native control, and it is rescaled by 100 the
            // same way as at creation.
            if (e.PropertyName != SOLTENORCustomProgressBar.ProgressColorProperty.PropertyName && e.PropertyName == Xamarin.Forms.ProgressBar.ProgressProperty.PropertyName)
            {
                Control.Progress = Convert.ToInt32(Element.Progress * 100);
            }
        }
    }
}
