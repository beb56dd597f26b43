/*
 * Places pages into the master-detail root found under the "Root" region. IMasterPage pages become
 * the master. INavigationRoot pages are wrapped in a NavigationPage, become the detail and are
 * re-registered as the "Detail" region. Other pages go through the base presenter, with the swipe
 * gesture turned off for pages whose type name contains ImageCapture. ClosePage turns the gesture
 * back on.
 */
using System.Reflection;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
	public class MvxPresentationHelpers : SOLTENORBasePresentationHelpers
    {
		public override async Task PresentPage(Page page)
		{
            var regionService = Soltenor.Resolve<IRegionService>();

            var rootPage = regionService.ResolveRegion("Root") as MasterDetailPage;

			if (typeof(IMasterPage).GetTypeInfo().IsAssignableFrom(page.GetType().GetTypeInfo()))
			{
				rootPage.Master = page;
			}
			else if (typeof(INavigationRoot).GetTypeInfo().IsAssignableFrom(page.GetType().GetTypeInfo()))
			{
				var root = new NavigationPage(page);

                // The region is unregistered before registering again, so "Detail" resolves to the
                // new NavigationPage.
                regionService.UnregisterRegion("Detail");
                regionService.RegisterRegion("Detail", root);

                rootPage.Detail = root;
				// The gesture is enabled for a new navigation root only outside a wrapper session;
				// inside one, the gesture keeps its previous state.
				if (!Soltenor.Resolve<IThirdPartyWrapperHelperService>().IsWrapperSession)
				{
					rootPage.IsGestureEnabled = true;
				}
			}
			else if (page.GetType().ToString().Contains("ImageCapture"))
			{
				rootPage.IsGestureEnabled = false;
				await base.PresentPage(page);
			}
			else
			{
				await base.PresentPage(page);
			}
		}

        public override async Task ClosePage(Page page, bool animated = true)
        {
            var regionService = Soltenor.Resolve<IRegionService>();
            var rootPage = regionService.ResolveRegion("Root") as MasterDetailPage;
            // Closing any page re-enables the gesture, even during a wrapper session.
            rootPage.IsGestureEnabled = true;

            await base.ClosePage(page, animated);
        }
	}
}
