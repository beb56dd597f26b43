/*
 * Supplies the Contact Us entry for the app menu. Its title, image style and menu position come
 * from the language provider and application resources. Selecting it replaces the Detail region
 * with a new navigation page, shows the contact view model there, and puts that page into the root
 * master-detail page. OpenPage shows the same view model without building a new page.
 */
using System;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.ContactUs
{
    public class ContactUsMenuItem : SOLTENORPluginViewModel, IMenuItem, IContactUsPageStart
    {
        private readonly IBaseUI _baseUI;

        public ContactUsMenuItem()
        {
            _baseUI = Soltenor.ResolveFirst<IBaseUI>();
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("CONTACT_US_MENU_TITLE");

            object style;
            // The style is optional, so ImageStyle stays null when this resource is absent.
            if (Application.Current.Resources.TryGetValue("ContactUsPluginMenuImageStyle", out style))
                ImageStyle = (Style) style;

            SelectAction = () =>
            {
                var navigationPage = new NavigationPage();

                // Unregistering first lets the new page take the name Detail, which ContactUsPage
                // also reports as its region.
                var regionService = Soltenor.Resolve<IRegionService>();
                regionService.UnregisterRegion("Detail");
                regionService.RegisterRegion("Detail", navigationPage);

                // The Detail page is swapped only after the view model is shown into the newly
                // registered region.
                ShowViewModel<ContactUsViewModel>(new MvxReuseViewModelPresentationHint(true));
                (_baseUI.RootPage as MasterDetailPage).Detail = navigationPage;
            };

            object posValue;
            Application.Current.Resources.TryGetValue("ContactUsMenuPosition", out posValue);
            // The menu position must be stored in resources as a boxed int for this cast.
            Order = (int)posValue;
        }

        public string Title { get; set; }

        public Style ImageStyle { get; set; }

        public int Order { get; set; }

        public Action SelectAction { get; set; }

        bool _isSelected;
        public bool IsSelected {
            get { return _isSelected; }
            set {
                _isSelected = value;
                // Raises the change notification on every set, even when the value does not
                // change.
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool DontUpdateSelectedItem => false;

        public void OpenPage()
        {
            ShowViewModel<ContactUsViewModel>();
        }
    }
}
