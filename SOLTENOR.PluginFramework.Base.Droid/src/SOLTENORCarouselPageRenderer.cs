/*
 * Renders a carousel page whose horizontal swiping can be switched off. When SwipeDisabled is true
 * on a SOLTENORCarouselPage, DispatchTouchEvent remembers where the touch went down. Later events
 * that have moved more sideways than vertically from that point are swallowed. For any other
 * element, or with swiping enabled, events pass straight to the base renderer.
 */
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
    public class SOLTENORCarouselPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.CarouselPageRenderer
    {
        Context localContext;

        /// <summary>
        /// Down-point coordinates persist between events, so each move in a gesture is measured
        /// from the last down event.
        /// </summary>
        float DownX { get; set; }
        float MoveX { get; set; }
        float DownY { get; set; }
        float MoveY { get; set; }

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
            // The event goes to OnGenericMotionEvent before any filtering.
            base.OnGenericMotionEvent(e);

            var carouselPage = this.Element as SOLTENORCarouselPage;
            if (carouselPage != null)
            {
                if (carouselPage.SwipeDisabled == true)
                {
                    if (e.ActionMasked == MotionEventActions.Down)
                    {
                        DownX = e.GetX();
                        DownY = e.GetY();

                        return base.DispatchTouchEvent(e);
                    }
                    else
                    {
                        MoveX = e.GetX();
                        MoveY = e.GetY();

                        float dx = Math.Abs(DownX - MoveX);
                        float dy = Math.Abs(DownY - MoveY);

                        // Returning false keeps the carousel from seeing mostly horizontal drags.
                        // A down at (50, 50) and a move at (50, 120) give dx 0 and dy 70, so the
                        // event passes through.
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
