/*
 * Renders the navigation page with a styled, optionally centred toolbar title and a back button
 * that pages can intercept. OnViewAdded captures the toolbar and styles its first text child with
 * the "TitleFont" resource. OnLayout centres title text horizontally when the
 * "CentreAndroidPageTitles" resource is true. OnPushAsync routes the navigation click of SOLTENOR
 * pages to OnNavigationClick. That handler offers the click to the current page, then pops, or
 * toggles the master-detail flyout on the root page.
 */
using Android.App;
using Android.Support.V7.Widget;
using System;
using Android.Content;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using static Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer;
using SOLTENOR.PluginFramework.BaseContracts;
using Android.Graphics;
using Android.Views;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        /// <summary>
        /// Expected as {name, extension, size}, for example {"Name", ".ttf", "18"}.
        /// </summary>
        private string[] _font;

        private readonly Context localContext;

        private Android.Support.V7.Widget.Toolbar _toolBar;

		public CustomNavigationPageRenderer(Context context) : base(context)
        {
            localContext = context;
        }

        public string[] Font
        {
            get { return _font ?? (_font = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string[]>("TitleFont")); }
        }

        public override void OnViewAdded(global::Android.Views.View child)
		{
			base.OnViewAdded(child);

			if (child is Android.Support.V7.Widget.Toolbar)
			{
                _toolBar = (Android.Support.V7.Widget.Toolbar)child;
                // The toolbar must be captured here before OnPushAsync uses _toolBar.
                _toolBar.ChildViewAdded += Toolbar_ChildViewAdded;
			}
        }

        private void Toolbar_ChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            if (e.Child is Android.Support.V7.Widget.AppCompatTextView)
            {
                var textView = (Android.Support.V7.Widget.AppCompatTextView)e.Child;

                if (Font != null)
                {
                    Typeface newFont = Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "Fonts/" + Font[0] + Font[1]);
                    textView.Typeface = newFont;
                    // Parsed with the current culture. "18" gives 18 dp, and a non-numeric entry
                    // throws.
                    textView.SetTextSize(Android.Util.ComplexUnitType.Dip, float.Parse(Font[2]));
                }
                
                // Unsubscribes after the first text view, even when no font is set, so only that
                // title is styled.
                _toolBar.ChildViewAdded -= Toolbar_ChildViewAdded;
            }
        }

      

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Reads the resource on every layout pass.
            if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("CentreAndroidPageTitles"))
            {
                var mainActivity = localContext as Activity;
                var iId = this.Resources.GetIdentifier("toolbar", "id", mainActivity.PackageName);
                // This is the activity's "toolbar" view, found by resource id, which need not be
                // the _toolBar captured in OnViewAdded.
                var toolbar = mainActivity.FindViewById<Android.Support.V7.Widget.Toolbar>(iId);
                if (toolbar != null)
                {
                    for (int i = 0; i < toolbar.ChildCount; i++)
                    {
                        if (toolbar.GetChildAt(i) is global::Android.Widget.TextView)
                        {
                            var txt = toolbar.GetChildAt(i) as global::Android.Widget.TextView;
                            var pageWidth = toolbar.MeasuredWidth / 2;
                            var txtWidth = txt.MeasuredWidth / 2;
                            // Integer halves of the measured widths. A 1080 px toolbar and a 300
                            // px title give x = 540 - 150 = 390.
                            txt.SetX(pageWidth - txtWidth);
                        } 
                    }
                }
            }
        }

        protected override System.Threading.Tasks.Task<bool> OnPushAsync(Page view, bool animated)
		{
            if (view is SOLTENORContentPage || view is SOLTENORCarouselPage)
            {
                // Removing before adding keeps at most one subscription across repeated pushes.
                _toolBar.NavigationClick -= OnNavigationClick;
                _toolBar.NavigationClick += OnNavigationClick;
			}

			return base.OnPushAsync(view, animated);
		}

        private async void OnNavigationClick(object sender, global::Android.Support.V7.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // Either let the page handle the back button, or pop.
            if (Element?.CurrentPage as SOLTENORContentPage is var page && page != null && page.InvokeNavigationClick())
                return;

            if (Element?.CurrentPage as SOLTENORCarouselPage is var page2 && page2 != null && page2.InvokeNavigationClick())
                return;

            // With a null Element, the lifted comparison is false and control falls to the else
            // branch.
            if (Element?.Navigation.NavigationStack.Count > 1) // Don't pop the root page.
            {
                await Element.Navigation.PopAsync();
            }
            else
            {
                if ((Element?.Parent as MasterDetailPage) is var parent && parent != null)
                    parent.IsPresented = !parent.IsPresented;
            }
        }
    }
}
