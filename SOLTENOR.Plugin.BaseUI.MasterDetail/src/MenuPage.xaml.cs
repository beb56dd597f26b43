/*
 * Code-behind for the menu shown in the master pane. Tapping an item runs its action and closes
 * the pane, and each appearing or disappearing resets the list selection to the first menu item.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
    public partial class MenuPage : ContentPage, IMasterPage
	{
		public MenuPage()
		{
			InitializeComponent();

			Title = Soltenor.Resolve<ILanguageProvider>().GetText("BASE_UI_MENU_BUTTON");
        }

        public void MenuItemTapped(object sender, ItemTappedEventArgs args)
        {
            var item = args.Item as IMenuItem;

            item.SelectAction();

			// The root is cast to MasterDetailPage, so setting IsPresented to false hides the
			// master pane after the item's action has run.
			var mdPage = Soltenor.ResolveFirst<IBaseUI>().RootPage as MasterDetailPage;

            mdPage.IsPresented = false;
        }

        public void OpenScheduled(IScheduledTests test)
        {
            test.OpenScheduledTests();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var vm = BindingContext as MenuViewModel;

            ListView.SelectedItem = vm.MenuItems[0];
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var vm = BindingContext as MenuViewModel;

            ListView.SelectedItem = vm.MenuItems[0];
        }
    }
}
