/*
 * Builds the root master-detail page. It creates placeholder master and detail pages and registers
 * them, together with itself, as the "Master", "Detail" and "Root" regions. It can show a loading
 * spinner and reports menu open and close changes through the messenger.
 */
using Xamarin.Forms;
using MvvmCross.Platform;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
	public class BasePage : MasterDetailPage
	{
        public BasePage()
        {
            var regionService = Mvx.Resolve<IRegionService>();
            var buildInfo = Soltenor.ResolveFirst<IBuildInformation>();
            var languageProvider = Soltenor.Resolve<ILanguageProvider>();

            // Placeholders only: the presentation helpers later replace the root's Master and
            // Detail with real pages.
            DetailNavigation = new ContentPage();

            MasterNavigation = new ContentPage
            {
                Title = languageProvider.GetText("BASE_UI_MENU_BUTTON")
            };

            Detail = DetailNavigation;

            Master = MasterNavigation;

            // These region names must match the ones MvxPresentationHelpers uses in ResolveRegion
            // and UnregisterRegion.
            regionService.RegisterRegion("Master", Master);
            regionService.RegisterRegion("Detail", Detail);
            regionService.RegisterRegion("Root", this);

            Title = buildInfo.AppTitle ?? "No Title";

            // The spinner appears only when the StyleBasePageLoading resource is true. The
            // background comes from NavigationBackgroundColour, which defaults to Color.Default.
            if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("StyleBasePageLoading", false))
            {
                DetailNavigation.BackgroundColor = Soltenor.ResolveFirst<IResourceProxy>().GetResource<Color>("NavigationBackgroundColour", Color.Default);

                var instance = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                var activityIndicator = new ActivityIndicator
                {
                    IsRunning = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.White
                };

                instance.Children.Add(activityIndicator);

                DetailNavigation.Content = instance;
            }

            // Every IsPresented change publishes the new value, which MenuViewModel reads as
            // Appearing to refresh its user fields.
            IsPresentedChanged += (sender, e) =>
            {
                var messenger = Soltenor.Resolve<INDXMessenger>();

                if (sender is BasePage basePage)
                    messenger.Publish(new SOLTENORIsPresentedChangedMessage(this, basePage.IsPresented));
            };
        }

        public ContentPage DetailNavigation { get; set; }
        public ContentPage MasterNavigation { get; set; }
    }
}
