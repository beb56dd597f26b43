using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Default presenting of view models as Xamarin.Forms pages. A view model XxxViewModel is
    /// shown by the page XxxPage, looked up first in the app's assembly and then in the view
    /// model's own. A master page becomes the shell's menu, a navigation root starts a new detail
    /// stack, a modal page is pushed modally and any other page is pushed onto its region.
    /// </summary>
    public class SOLTENORBasePresentationHelpers
    {
        private readonly Dictionary<Type, Page> _preservedPages = new Dictionary<Type, Page>();

        /// <summary>
        /// Null when the view model has no page. With preserve, a page made earlier with preserve
        /// for the same view model is given again.
        /// </summary>
        public Page CreatePage(MvxViewModelRequest request, bool preserve)
        {
            var pageType = FindPageType(request.ViewModelType);
            if (pageType == null)
                return null;

            if (preserve && _preservedPages.TryGetValue(pageType, out var preserved))
                return preserved;

            var page = (Page)Activator.CreateInstance(pageType);
            if (preserve)
                _preservedPages[pageType] = page;
            return page;
        }

        /// <summary>Builds the view model and runs its Init and Start through MvvmCross.</summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            if (!Mvx.TryResolve(out IMvxViewModelLoader loader))
                loader = new MvxViewModelLoader();
            return loader.LoadViewModel(request);
        }

        public virtual async Task PresentPage(Page page)
        {
            var regionService = Soltenor.Resolve<IRegionService>();

            if (page is IMasterPage)
            {
                ((MasterDetailPage)regionService.ResolveRegion("Root")).Master = page;
            }
            else if (page is INavigationRoot)
            {
                var root = new NavigationPage(page);
                regionService.UnregisterRegion(RegionConstants.Detail);
                regionService.RegisterRegion(RegionConstants.Detail, root);
                ((MasterDetailPage)regionService.ResolveRegion("Root")).Detail = root;
            }
            else if (page is IModalPage)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(page);
            }
            else
            {
                // A page that names no region goes to the detail region.
                var region = regionService.ResolveRegion((page as IRegionView)?.GetRegionName() ?? RegionConstants.Detail);
                if (region is NavigationPage host)
                    await host.PushAsync(page);
                else
                    await (region ?? Application.Current.MainPage).Navigation.PushAsync(page);
            }

            (page as INavigationEvent)?.NavigationComplete();
        }

        /// <summary>Pops the page when it is the top modal page, else takes it off its navigation stack.</summary>
        public virtual async Task ClosePage(Page page, bool animated = true)
        {
            if (page == null)
                return;

            var navigation = Application.Current.MainPage.Navigation;
            if (navigation.ModalStack.LastOrDefault() == page)
            {
                await navigation.PopModalAsync(animated);
            }
            else if (page.Parent is NavigationPage host)
            {
                if (host.CurrentPage == page)
                    await host.PopAsync(animated);
                else
                    host.Navigation.RemovePage(page);
            }
        }

        private static Type FindPageType(Type viewModelType)
        {
            const string suffix = "ViewModel";
            if (!viewModelType.Name.EndsWith(suffix, StringComparison.Ordinal))
                return null;
            var pageName = viewModelType.Name.Substring(0, viewModelType.Name.Length - suffix.Length) + "Page";

            foreach (var assembly in new[] { SOLTENORApplicationCore.Assembly, viewModelType.GetTypeInfo().Assembly })
            {
                if (assembly == null)
                    continue;
                var pages = assembly.GetTypes()
                    .Where(t => t.Name == pageName && !t.IsAbstract && typeof(Page).IsAssignableFrom(t))
                    .ToList();
                if (pages.Count > 0)
                    return pages.FirstOrDefault(t => t.Namespace == viewModelType.Namespace) ?? pages[0];
            }
            return null;
        }
    }
}
