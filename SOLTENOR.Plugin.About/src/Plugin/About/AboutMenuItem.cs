/*
 * Menu entry for the About plugin. The constructor resolves the base UI, loads a localized title,
 * reads an optional style and position from application resources, and builds the select action.
 * Selecting puts a new NavigationPage under the Detail region and as the master-detail detail
 * page, then shows AboutViewModel with a reuse hint. OpenPage shows the view model without
 * touching the region.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.About
{
    public class AboutMenuItem : SOLTENORPluginViewModel, IMenuItem, IAboutPageStart
    {
        readonly IBaseUI _baseUI;
        bool _isSelected;

        public AboutMenuItem()
        {
            _baseUI = Soltenor.ResolveFirst<IBaseUI>();

            Title = Soltenor.Resolve<ILanguageProvider>().GetText("ABOUT_MENU_TITLE");
            object imageStyle;
            // If the key is missing, ImageStyle stays null; a value that is not a Style makes the
            // cast throw.
            if (Application.Current.Resources.TryGetValue("AboutPluginMenuImageStyle", out imageStyle)) ImageStyle = (Style)imageStyle;
            SelectAction = new Action(() =>
            {
                var regionHost = new NavigationPage();
                var regionManager = Soltenor.Resolve<IRegionService>();
                // Unregistering first lets the fresh host replace whatever was registered as
                // Detail by an earlier selection.
                regionManager.UnregisterRegion("Detail");
                regionManager.RegisterRegion("Detail", regionHost);
                ShowViewModel<AboutViewModel>(new MvxReuseViewModelPresentationHint(true));
                //Set the navigation container
                (_baseUI.RootPage as MasterDetailPage).Detail = regionHost;
            });
            object menuPosition;
            // Without the resource, Order stays 0; a value that is not an int makes the unboxing
            // cast throw.
            if (Application.Current.Resources.TryGetValue("AboutMenuPosition", out menuPosition)) Order = (int)menuPosition;
        }

        public string Title { get; set; }
        public Style ImageStyle { get; set; }
        public int Order { get; set; }
        public Action SelectAction { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Raising the change lets bindings follow selection changes.
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool DontUpdateSelectedItem
        {
            get { return false; }
        }

        public void OpenPage()
        {
            ShowViewModel<AboutViewModel>();
        }
    }

}
