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
    /// Carousel renderer that adds back-button override and the option to block horizontal swipes
    /// through SwipeDisabled.
    /// </summary>
    public class ChoreographyUIStageCarouselRenderer : Xamarin.Forms.Platform.Android.AppCompat.CarouselPageRenderer
    {
        Context localContext;
        Android.Support.V7.Widget.Toolbar toolbar;

        private float x1 { get; set; }
        private float x2 { get; set; }
        private float y1 { get; set; }
        private float y2{ get; set; }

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
                        var iId = Resources.GetIdentifier("toolbar", "id", mainActivity.PackageName);
                        toolbar = mainActivity.FindViewById<Android.Support.V7.Widget.Toolbar>(iId);
                        if (toolbar != null)
                        {
                            toolbar.NavigationClick += BackButtonClicked;
                        }
                    }
                };

            e.NewElement.Disappearing += (object sender, System.EventArgs args) =>
                {
                    // Unhooks on the toolbar kept at Appearing, without checking the flag again.
                    if (toolbar != null)
                    {
                        toolbar.NavigationClick -= BackButtonClicked;
                    }
                };
            // Disposes the renderer when it leaves the window after its page has been removed
            // from its parent; a temporary detach keeps it for reuse.
            this.ViewDetachedFromWindow += (s, en) => { if (this.Element?.Parent == null) { this.Dispose(true); GC.Collect(); } };
        }

        public void BackButtonClicked(object sender, System.EventArgs e)
        {
            if ((this.Element as ChoreographyUIStageCarouselPage)?.CustomBackButtonAction != null)
            {
                (this.Element as ChoreographyUIStageCarouselPage)?.CustomBackButtonAction?.Invoke();
            }
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
                base.OnGenericMotionEvent(e);

            var xfCarouselLayout = this.Element as ChoreographyUIStageCarouselPage;
            if (xfCarouselLayout != null)
            {
                if (xfCarouselLayout.SwipeDisabled == true)
                {
                    if (e.ActionMasked == MotionEventActions.Down)
                    {
                        // The Down position is kept as the start point for every later event in
                        // the same gesture.
                        x1 = e.GetX();
                        y1 = e.GetY();

                        return base.DispatchTouchEvent(e);
                    }
                    else
                    {
                        x2 = e.GetX();
                        y2 = e.GetY();

                        float dx = Math.Abs(x1 - x2);
                        float dy = Math.Abs(y1 - y2);

                        // A move that is more horizontal than vertical is dropped, e.g. dx 40 and
                        // dy 10 returns false, so the carousel never pages; vertical moves and
                        // ties still go through for scrolling.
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
