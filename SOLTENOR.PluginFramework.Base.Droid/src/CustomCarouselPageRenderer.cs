using System;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms;
using Android.Views;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomCarouselPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.CarouselPageRenderer
    {
        public CustomCarouselPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the first attach subscribes. When the view later detaches from the window while it
        /// no longer has an element, the renderer disposes itself.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.CarouselPage> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null || Element == null)
                return;

            this.ViewDetachedFromWindow += (s, en) =>
            {
                if (Element != null)
                    return;

                this.Dispose(true);

                GC.Collect();
            };
        }
    }
}
