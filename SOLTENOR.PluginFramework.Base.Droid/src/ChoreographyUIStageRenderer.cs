/*
 * Renders a single page whose toolbar back button can run a page-supplied action instead of the
 * default. When the page appears and EnableBackButtonOverride is true, the activity's "toolbar"
 * view is looked up and BackButtonClicked is attached to its navigation click. When the page
 * disappears, the toolbar is looked up again and the handler is detached, but only if the flag is
 * still true at that moment. Both handlers cast Element to ChoreographyUIStagePage, so the
 * renderer must only be used for that page type.
 */
using Android.App;
using Android.Content;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class ChoreographyUIStageRenderer : PageRenderer
    {
        Context localContext;
        Android.Support.V7.Widget.Toolbar toolbar; 

        public ChoreographyUIStageRenderer(Context context) : base(context)
        {
            localContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            e.NewElement.Appearing += (object sender, System.EventArgs args) =>
            {
                if (((ChoreographyUIStagePage)this.Element).EnableBackButtonOverride == true)
                {
                    var mainActivity = localContext as Activity;
                    // Resolves the "toolbar" id by name in the activity's package, so the context
                    // must be an Activity.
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
                if (((ChoreographyUIStagePage)this.Element).EnableBackButtonOverride == true)
                {
                    var mainActivity = localContext as Activity;
                    var iId = Resources.GetIdentifier("toolbar", "id", mainActivity.PackageName);
                    // Looked up again rather than reused. This detaches from whichever toolbar the
                    // activity holds now.
                    toolbar = mainActivity.FindViewById<Android.Support.V7.Widget.Toolbar>(iId);
                    if (toolbar != null)
                    {
                        toolbar.NavigationClick -= BackButtonClicked;
                    }
                }
            };
        }

        /// <summary>
        /// Invokes CustomBackButtonAction when the page sets one. Otherwise the click is ignored
        /// here.
        /// </summary>
        public void BackButtonClicked(object sender, System.EventArgs e)
        {
            if (((ChoreographyUIStagePage)this.Element)?.CustomBackButtonAction != null)
            {
                ((ChoreographyUIStagePage)this.Element)?.CustomBackButtonAction?.Invoke();
            }
        }

    }
}
