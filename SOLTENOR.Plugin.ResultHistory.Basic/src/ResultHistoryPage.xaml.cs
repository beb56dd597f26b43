/*
 * Holds the code-behind for the result history page. The constructor resolves language, resource
 * and logger services. It then adds secondary toolbar items according to resource flags: filter
 * and sort, delete all, and, for kiosk users, deleting the results CSV file. Each action is handed
 * to the ResultHistoryViewModel in BindingContext, which the handlers read again when they run.
 * The filter and sort pickers are filled the first time the dialogue opens. A flag lets one row
 * tap open the detail view and is cleared whenever the page appears again.
 */
using SOLTENOR.PluginFramework;
using System;
using SOLTENOR.Plugin.Messenger;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    /// <summary>
    /// Shows the stored results with filter, sort and delete options.
    /// This view implements the region and navigation root interface.
    /// </summary>
    public partial class ResultHistoryPage : ContentPage, IRegionView, INavigationRoot
    {
        /// <summary>
        /// Set when a detail view is opened and cleared in OnAppearing, so further taps before the
        /// page reappears open nothing.
        /// </summary>
        private bool resultDetailOpen;
        /// <summary>
        /// Makes CreatePicker run only once, since it appends items and attaches an event handler
        /// each time.
        /// </summary>
        private bool _pickerCreated = false;
        ILanguageProvider Lang = null;
        IResourceProxy resource = null;
        private ILoggerService _logger;

        public ResultHistoryPage()
        {
            InitializeComponent();
            Lang = Soltenor.ResolveFirst<ILanguageProvider>();
            resource = Soltenor.ResolveFirst<IResourceProxy>();
            _logger = Soltenor.Resolve<ILoggerService>();
            ResultHistoryViewModel viewModel = BindingContext as ResultHistoryViewModel;

            Title = Lang.GetText("RESULT_HISTORY_PAGE_TITLE");

            if (resource.GetResource<bool>("IsResultFilteringRequired"))
            {               
                var filterAndSortButton = new ToolbarItem(Lang.GetText("RESULT_HISTORY_FILTER_AND_SORT_BUTTON"), null, () =>
                 {
                     // BindingContext is read again at click time, so the handler uses the view
                     // model bound then, not the one seen in the constructor.
                     viewModel = BindingContext as ResultHistoryViewModel;
                     // The same toolbar item toggles the filter/sort dialogue: it opens the
                     // dialogue when hidden and hides it when shown.
                     if (!viewModel.ShowAlert)
                     {
                         if (!_pickerCreated)
                         {
                             CreatePicker();
                             _pickerCreated = true;
                         }
                         viewModel.ShowAlert = true;
                         _logger.Log(LogLevel.Debug, "ResultHistoryPage: Filter/Sort Dialogue Shown");
                     }
                     else
                     {
                         viewModel.ShowAlert = false;
                     }
                 });
                filterAndSortButton.Order = ToolbarItemOrder.Secondary;

                ToolbarItems.Add(filterAndSortButton);
            }

            if (resource.GetResource<bool>("IsDeleteAllActivated"))
            {
                var deleteAllButton = new ToolbarItem(Lang.GetText("RESULT_HISTORY_DELETE_ALL_BUTTON"), null, async () =>
                  {
                      await DeleteAll();
                  });
                deleteAllButton.Order = ToolbarItemOrder.Secondary;

                ToolbarItems.Add(deleteAllButton);
            }
            
            // The CSV delete item is added only when this flag is set and the current user type is
            // Kiosk.
            if (resource.GetResource<bool>("DeleteResultsCSVFileInBar", false))
            {
                // Any exception from resolving the user type manager or the CSV manager is caught
                // and printed, so the page still builds without the item.
                try
                {
                    if (Soltenor.ResolveFirst<IUserTypeManager>().UserType.Equals(UserType.Kiosk))
                    {
                        var csvManager = Soltenor.ResolveFirst<IResultToCSVManager>();
                        var toolBarItem = new ToolbarItem();
                        toolBarItem.Text = Lang.GetText("RESULT_HISTORY_DELETE_CSV_BUTTON");
                        toolBarItem.Command = new Command(() => csvManager.DeleteResultCSVFile());
                        toolBarItem.Order = ToolbarItemOrder.Secondary;
                        ToolbarItems.Add(toolBarItem);
                    }
                }
                catch (Exception)
                {
                    // ResultCSVFile Plugins not found
                    Soltenor.Resolve<ILoggerService>().Print("Missing ResultCSVFile Plugins.");
                }
            }
        }

        /// <summary>
        /// Asks for confirmation through the main page's alert, then has the view model remove all
        /// results and logs it. Cancelling does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task DeleteAll()
        {
            bool confirm = await Application.Current.MainPage.DisplayAlert(
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_TITLE"),
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_MESSAGE"),
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_CONFIRM"),
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_CANCEL"));

            if (confirm)
            {
                await (BindingContext as ResultHistoryViewModel).DeleteAll();
                _logger.Log(LogLevel.Info, "ResultHistoryPage: All local results deleted");
            }
        }

        public void CreatePicker()
        {
            ResultHistoryViewModel viewModel = BindingContext as ResultHistoryViewModel;
            // Pickers are looked up by name, so SortPicker, FilterPicker and FieldPicker must
            // match the names in the XAML.
            SOLTENORCustomPicker sortPicker = this.FindByName<SOLTENORCustomPicker>("SortPicker");

            // Add sort options to picker
            foreach (BaseSort sortOption in viewModel.SortList)
            {
                if (!sortPicker.Items.Contains(sortOption.SortName))
                    sortPicker.Items.Add(Lang.GetText(sortOption.SortName));
            }
            sortPicker.SelectedIndex = 0;

            SOLTENORCustomPicker filterPicker = this.FindByName<SOLTENORCustomPicker>("FilterPicker");
            SOLTENORCustomPicker fieldPicker = this.FindByName<SOLTENORCustomPicker>("FieldPicker");

            // Add filter options to picker
            filterPicker.Items.Add(Lang.GetText("RESULT_HISTORY_SORT_NONE"));
            foreach (BaseFilter filterOption in viewModel.FilterList)
            {
                if (!filterPicker.Items.Contains(filterOption.FilterName))
                    filterPicker.Items.Add(Lang.GetText(filterOption.FilterName));
            }
            // Index 0 is the localized none entry added first, so at first no filter is selected.
            filterPicker.SelectedIndex = 0;

            // Add corresponding fields dynamic to the selected marker
            filterPicker.SelectedIndexChanged += (sender, e) =>
            {
                // On each filter change, the field picker and the view model's FilterFieldList are
                // cleared and rebuilt from GetFilterFields, then the first field is selected.
                viewModel = BindingContext as ResultHistoryViewModel;
                fieldPicker.Items.Clear();
                viewModel.FilterFieldList.Clear();
                viewModel.GetFilterFields();
                foreach (string field in viewModel.FilterFieldList)
                {
                    // Skips field names already in the picker.
                    if (!fieldPicker.Items.Contains(field))
                        fieldPicker.Items.Add(field);
                }
                fieldPicker.SelectedIndex = 0;
            };
        }

        public string GetRegionName()
        {
            // Places this view in the region named Detail.
            return "Detail";
        }

        public void ItemTapped(object sender, ItemTappedEventArgs args)
        {
            if (!resultDetailOpen)
            {
                ResultHistoryViewModel viewModel = BindingContext as ResultHistoryViewModel;
                // The cast assumes rows are ResultHistoryListItem and throws for any other item
                // type.
                ResultHistoryListItem item = (ResultHistoryListItem)args.Item;
                viewModel.ShowItemDetail(item.Model);
                resultDetailOpen = true;
                _logger.Log(LogLevel.Debug, "ResultHistoryPage: Result Detail Shown");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back to the page allows a result detail to be opened again.
            resultDetailOpen = false;
        }

        /// <summary>
        /// Confirms, then deletes the result of the row that raised the context action, taken from
        /// the MenuItem's CommandParameter.
        /// </summary>
        public async void OnDelete(object sender, EventArgs e)
        {
            bool confirm = await Application.Current.MainPage.DisplayAlert(
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_TITLE"),
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_MESSAGE"),
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_CONFIRM"),
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_CANCEL"));

            if (confirm)
            {
                var menuItem = (MenuItem)sender;
                var collectionVIewItem = menuItem.CommandParameter as ResultHistoryListItem;
                await (BindingContext as ResultHistoryViewModel).DeleteSingle(collectionVIewItem.Model);
                _logger.Log(LogLevel.Info, "ResultHistoryPage: Local Result Deleted");
            }
        }
    }
}
