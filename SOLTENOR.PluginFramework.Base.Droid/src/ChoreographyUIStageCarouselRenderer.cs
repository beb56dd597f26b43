/*
 * Renders a carousel page that can hand the toolbar back button to the page and can block
 * horizontal swipes. While the page is visible and EnableBackButtonOverride is true, the
 * activity's view with resource id "toolbar" is looked up and its navigation click is routed to
 * the page's CustomBackButtonAction. Disappearing detaches that handler from the same cached
 * toolbar. DispatchTouchEvent records the touch-down point and, when SwipeDisabled is set, drops
 * later events that have moved more sideways than vertically. The element must be a
 * ChoreographyUIStageCarouselPage for the Appearing cast to succeed.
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
    public class ChoreographyUIStageCarouselRenderer : Xamarin.Forms.Platform.Android.AppCompat.CarouselPageRenderer
    {
        Context localContext;
        /// <summary>
        /// Cached in Appearing so that Disappearing unsubscribes from the same instance.
        /// </summary>
        Android.Support.V7.Widget.Toolbar toolbar;

        /// <summary>
        /// Touch-down coordinates kept between calls. They are compared against each later event in
        /// the same gesture.
        /// </summary>
        private float downX { get; set; }
        private float moveX { get; set; }
        private float downY { get; set; }
        private float moveY{ get; set; }

        public ChoreographyUIStageCarouselRenderer(Context context) : base(context)
        {
            localContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CarouselPage> e)
        {
            base.OnElementChanged(e);

            e.NewElement.Appearing += (object sender, System.EventArgs args) =>
                {
                    if (((ChoreographyUIStageCarouselPage)this.Element).EnableBackButtonOverride == true)
                    {
                        var mainActivity = localContext as Android.App.Activity;
                        // The toolbar is found by resource name in the hosting activity, so the
                        // context must be an Activity that has a view with the id "toolbar".
                        var toolbarId = Resources.GetIdentifier("toolbar", "id", mainActivity.PackageName);
                        toolbar = mainActivity.FindViewById<Android.Support.V7.Widget.Toolbar>(toolbarId);
                        if (toolbar != null)
                        {
                            toolbar.NavigationClick += BackButtonClicked;
                        }
                    }
                };

            e.NewElement.Disappearing += (object sender, System.EventArgs args) =>
                {
                    if (toolbar != null)
                    {
                        toolbar.NavigationClick -= BackButtonClicked;
                    }
                };
            // Disposes the renderer when it leaves the window after its page has been removed
            // from its parent; a temporary detach keeps it for reuse.
            this.ViewDetachedFromWindow += (s, en) => { if (this.Element?.Parent == null) { this.Dispose(true); GC.Collect(); } };
        }

        /// <summary>
        /// Runs the page's custom action only. If none is set, the click does nothing here.
        /// </summary>
        public void BackButtonClicked(object sender, System.EventArgs e)
        {
            if ((this.Element as ChoreographyUIStageCarouselPage)?.CustomBackButtonAction != null)
            {
                (this.Element as ChoreographyUIStageCarouselPage)?.CustomBackButtonAction?.Invoke();
            }
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
                // The event goes to OnGenericMotionEvent before any swipe filtering.
                base.OnGenericMotionEvent(e);

            var carouselPage = this.Element as ChoreographyUIStageCarouselPage;
            if (carouselPage != null)
            {
                if (carouselPage.SwipeDisabled == true)
                {
                    if (e.ActionMasked == MotionEventActions.Down)
                    {
                        // Only the down event sets the reference point. Every later event in the
                        // gesture measures its displacement from it.
                        downX = e.GetX();
                        downY = e.GetY();

                        return base.DispatchTouchEvent(e);
                    }
                    else
                    {
                        moveX = e.GetX();
                        moveY = e.GetY();

                        float dx = Math.Abs(downX - moveX);
                        float dy = Math.Abs(downY - moveY);

                        // Mostly horizontal movement is not dispatched, so the carousel never sees
                        // a sideways drag. For example, down at (100, 200) and move at (160, 210)
                        // give dx 60 and dy 10, so the event is swallowed. A tie or more vertical
                        // movement passes through.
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
