/*
 * Side menu page whose title comes from the language provider and whose bound menu items are split
 * between two list views each time it appears. Tapping an item runs its action, then closes the
 * master pane so the detail page shows.
 */
using SOLTENOR.Plugin.BaseUI.MasterDetail;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Collections.Generic;
using Xamarin.Forms;

namespace NorroLix.Core
{
    /// <summary>
    /// Menu Page
    /// </summary>
    public partial class MenuPage : ContentPage, IMasterPage
    {
        public MenuPage()
        {
            InitializeComponent();

            // Get Page Title From Default Language Provider
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("BASE_UI_MENU_BUTTON");
        }

        /// <summary>
        /// Item Tapped Handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Parameters</param>
        public void MenuItemTapped(object sender, ItemTappedEventArgs args)
        {
            var item = args.Item as IMenuItem;
            item.SelectAction();

            // Indicate Detail View
            (Soltenor.ResolveFirst<IBaseUI>().RootPage as MasterDetailPage).IsPresented = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = (BindingContext as MenuViewModel);
            // Number of leading items that go into the upper list.
            var menuItemsOnTop = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("NorroLixMenuItemsOnTop");

            var items = viewModel.MenuItems;
            var onTop = new List<IMenuItem>();
            var onBottom = new List<IMenuItem>();

            var counter = 0;
            foreach (var item in items)
            {
                // With 3 on top and 5 items, indices 0 to 2 go to ListView and 3 to 4 go to
                // ListView2; a value of 0 sends every item to the bottom list.
                if (counter <= menuItemsOnTop-1)
                {
                    onTop.Add(items[counter]);

                }
                else
                {
                    onBottom.Add(items[counter]);
                }
                counter += 1;
            }
            ListView2.ItemsSource = onBottom;
            ListView.ItemsSource = onTop;
        }
    }
}
