/*
 * Builds the user account menu entry. The constructor resolves the base UI and the language
 * provider, reads the title, an optional image style and a required position from application
 * resources, and prepares a select action. That action puts a new navigation page into the
 * "Detail" region and the master-detail root, then shows UserAccountViewModel.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using System;

namespace SOLTENOR.Plugin.UserAccount
{
    public class UserAccountMenuItem
        : SOLTENORPluginViewModel, IMenuItem, IUserAccountPageStart
    {
        private readonly IBaseUI _baseUI;
        public UserAccountMenuItem()
        {
            _baseUI = Soltenor.ResolveFirst<IBaseUI>();
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("USER_ACCOUNT_MENU_ITEM");

            if(Application.Current.Resources.TryGetValue("UserAccountPluginMenuImageStyle", out object style))
            {
                // The cast throws if the resource under this key is not a Style.
                ImageStyle = (Style)style;
            }

            SelectAction = () =>
            {
                var navigationPage = new NavigationPage();
                var regionService = Soltenor.Resolve<IRegionService>();
                // "Detail" is bound to the new page before the view model is shown, and the page
                // becomes the visible detail only afterwards.
                regionService.UnregisterRegion("Detail");
                regionService.RegisterRegion("Detail", navigationPage);
                base.ShowViewModel<UserAccountViewModel>(new MvxReuseViewModelPresentationHint(true));
                (_baseUI.RootPage as MasterDetailPage).Detail = navigationPage;
            };

            // There is no default here: the resource must exist and hold an int, or the unboxing
            // cast below throws.
            Application.Current.Resources.TryGetValue("UserAccountMenuPosition", out object oPosition);
            Order = (int)oPosition;
        }

        public string Title { get; set; }

        public Style ImageStyle { get; set; }

        public int Order { get; set; }

        public Action SelectAction { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool DontUpdateSelectedItem { get { return false; } }


        /// <summary>
        /// Unlike SelectAction, this neither rebinds the region nor passes the reuse hint.
        /// </summary>
        public void OpenPage()
        {
            base.ShowViewModel<UserAccountViewModel>();
        }
    }
}
