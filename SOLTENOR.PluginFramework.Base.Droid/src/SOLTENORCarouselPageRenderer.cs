using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Carousel renderer that blocks horizontal swipes while SwipeDisabled is true.
    /// </summary>
    public class SOLTENORCarouselPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.CarouselPageRenderer
    {
        Context localContext;

        float X1 { get; set; }
        float X2 { get; set; }
        float Y1 { get; set; }
        float Y2 { get; set; }

        public SOLTENORCarouselPageRenderer(Context context) : base(context)
        {
            localContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CarouselPage> e)
        {
            base.OnElementChanged(e);

            // Disposes the renderer when it leaves the window after its page has been removed
            // from its parent; a temporary detach keeps it for reuse.
            this.ViewDetachedFromWindow += (s, en) => { if (this.Element?.Parent == null) { this.Dispose(true); GC.Collect(); } };
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            base.OnGenericMotionEvent(e);

            var xfCarouselLayout = this.Element as SOLTENORCarouselPage;
            if (xfCarouselLayout != null)
            {
                if (xfCarouselLayout.SwipeDisabled == true)
                {
                    if (e.ActionMasked == MotionEventActions.Down)
                    {
                        // The Down point is kept as the start of the gesture for the comparisons
                        // below.
                        X1 = e.GetX();
                        Y1 = e.GetY();

                        return base.DispatchTouchEvent(e);
                    }
                    else
                    {
                        X2 = e.GetX();
                        Y2 = e.GetY();

                        float dx = Math.Abs(X1 - X2);
                        float dy = Math.Abs(Y1 - Y2);

                        // Horizontal-leaning moves are swallowed so the carousel cannot page, e.g.
                        // dx 40 and dy 10 returns false; vertical moves and ties are passed on.
                        if (dx > dy)
                        {
                            return false;
                        }
                        else
                        {
                            return base.DispatchTouchEvent(e);
                        }
                    }
                }
                else
                {
                    return base.DispatchTouchEvent(e);
                }
            }
            else
            {
                return base.DispatchTouchEvent(e);
            }
        }
    }
}
