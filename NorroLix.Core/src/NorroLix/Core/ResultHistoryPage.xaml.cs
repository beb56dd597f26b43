/*
 * Result history page that builds its toolbar in the constructor from boolean resource flags: a
 * filter/sort toggle, a delete-all action, a scheduled-tests counter and, for super admins only, a
 * CSV delete action. The filter pickers are filled lazily the first time the filter dialogue is
 * shown. Row taps and row delete actions are passed to the bound ResultHistoryViewModel. The
 * resultDetailOpen flag stops repeated taps from opening more than one detail view until the page
 * appears again. Both delete paths ask for confirmation through an alert on the main page first.
 */
using SOLTENOR.Plugin.ResultHistory.Basic;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NorroLix.Core
{
    /// <summary>
    /// Result History Page - Sort/Filter Buttons, Delete All Results button and Scheduled Test button
    /// </summary>
    public partial class ResultHistoryPage : ContentPage, IRegionView, INavigationRoot
    {
        ILanguageProvider Lang;
        IResourceProxy resource;
        ILoggerService _logger;
        /// <summary>
        /// Set when a detail view is opened and cleared in OnAppearing, so only the first tap after
        /// each appearance opens a result.
        /// </summary>
        bool resultDetailOpen;
        /// <summary>
        /// Guards CreatePicker so the picker items are appended only once for the page's lifetime.
        /// </summary>
        bool _pickerCreated = false;
        public ResultHistoryPage()
        {
            InitializeComponent();
            Lang = Soltenor.ResolveFirst<ILanguageProvider>();
            resource = Soltenor.ResolveFirst<IResourceProxy>();
            _logger = Soltenor.Resolve<ILoggerService>();
            // This early value is not relied on by the filter callback, which reads BindingContext
            // again when tapped.
            var viewModel = (BindingContext as ResultHistoryViewModel);
            Title = Lang.GetText("RESULT_HISTORY_PAGE_TITLE");

            // Check Flag
            if (resource.GetResource<bool>("IsResultFilteringRequired"))
            {
                // Each tap flips the view model's ShowAlert flag; the first time it is switched
                // on, the pickers are also filled.
                var filterButton = new ToolbarItem(Lang.GetText("RESULT_HISTORY_FILTER_AND_SORT_BUTTON"), null, () =>
                {
                    viewModel = (BindingContext as ResultHistoryViewModel);

                    if (viewModel.ShowAlert == false)
                    {
                        //filter or sort is pressed the first time
                        if (_pickerCreated == false)
                        {
                            CreatePicker();
                            _pickerCreated = true;
                        }
                        viewModel.ShowAlert = true;
                        _logger.Log(LogLevel.Information, "ResultHistoryPage: Filter/Sort Dialogue Shown");
                    }
                    else
                    {
                        viewModel.ShowAlert = false;
                    }
                }, ToolbarItemOrder.Default, 0);
                // Secondary order places the item in the overflow menu rather than the main bar.
                filterButton.Order = ToolbarItemOrder.Secondary;
                ToolbarItems.Add(filterButton);  // End FilterButton
            }

            // Check Flag
            if (resource.GetResource<bool>("IsDeleteAllActivated"))
            {
                var deleteAllButton = new ToolbarItem(Lang.GetText("RESULT_HISTORY_DELETE_ALL_BUTTON"), null, async () =>
                {
                    await DeleteAll();
                }, ToolbarItemOrder.Default, 0);
                deleteAllButton.Order = ToolbarItemOrder.Secondary;
                ToolbarItems.Add(deleteAllButton);  // End deleteAllButton
            }

            // Check if ScheduledTestNumber should show in toolbar
            if (resource.GetResource<bool>("ShowScheduledTestInBar"))
            {
                try
                {
                    // If the scheduled-tests plugin cannot be resolved, the exception is caught
                    // below and only logged, and the page gets no counter button.
                    var ScheduleTest = Soltenor.ResolveFirst<IScheduledTests>();
                    // This clears the toolbar of the application's main page, not this page's own
                    // ToolbarItems.
                    Application.Current.MainPage.ToolbarItems.Clear();

                    var ScheduledTestsButton = new ToolbarItem();

                    ScheduledTestsButton.Command = new Command(() => ScheduleTest.OpenScheduledTests()); // Invoke Button
                    ScheduledTestsButton.Order = ToolbarItemOrder.Primary; //set order to be on main top bar
                    // The text tracks ScheduledTestsNumber on this page's binding context, so the
                    // count updates without rebuilding the button.
                    ScheduledTestsButton.SetBinding(MenuItem.TextProperty, new Binding("ScheduledTestsNumber")); //Write Number Of Tests Left
                    ToolbarItems.Add(ScheduledTestsButton);
                }
                catch (Exception ex)
                {
                    Soltenor.Resolve<ILoggerService>().Print("Missing Scheduled Plugin.");
                }
            }
            //Check if Delete results button is in toolbar
            if (resource.GetResource<bool>("DeleteResultsCSVFileInBar", false))
            {
                try
                {
                    //Check if user is a Super Admin
                    if (Soltenor.ResolveFirst<IUserTypeManager>().UserType.Equals(UserType.SuperAdmin))
                    {
                        var csvManager = Soltenor.ResolveFirst<IResultToCSVManager>();

                        var DeleteResultsCSVFileButton = new ToolbarItem();

                        DeleteResultsCSVFileButton.Text = Lang.GetText("RESULT_HISTORY_DELETE_CSV_BUTTON");
                        DeleteResultsCSVFileButton.Command = new Command(() => csvManager.DeleteResultCSVFile()); // Invoke Button
                        DeleteResultsCSVFileButton.Order = ToolbarItemOrder.Secondary;
                        ToolbarItems.Add(DeleteResultsCSVFileButton);
                    }
                }
                catch (Exception ex)
                {
                    Soltenor.Resolve<ILoggerService>().Print("Missing ResultCSVFile Plugins.");
                }
            }
        }

        /// <summary>
        /// Shows a confirm/cancel alert. Cancel returns without touching data; confirm awaits the
        /// view model's DeleteAll and then logs at debug level.
        /// </summary>
        private async Task DeleteAll()
        {
            var confirmation = await Application.Current.MainPage.DisplayAlert(Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_TITLE"),
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_MESSAGE"),
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_CONFIRM"),
                Lang.GetText("RESULT_HISTORY_DELETE_ALL_ALERT_CANCEL"));

            if (!confirmation)
            {
                return;
            }
            else
            {
                var viewModel = (BindingContext as ResultHistoryViewModel);
                await viewModel.DeleteAll();
                _logger.Log(LogLevel.Debug, "ResultHistoryPage: All local results deleted");
            }
        }
        /// <summary>
        /// Fills the sort picker with the localized sort names and the filter picker with a leading
        /// None entry followed by the localized filter names, selecting index 0 in both. It also
        /// wires the filter picker so that every change rebuilds the field picker.
        /// </summary>
        public void CreatePicker()
        {
            var viewModel = (BindingContext as ResultHistoryViewModel);

            var sortPicker = this.FindByName<SOLTENORCustomPicker>("SortPicker");

            foreach (var item in viewModel.SortList)
            {
                if (!sortPicker.Items.Contains(item.SortName))
                {
                    sortPicker.Items.Add(Lang.GetText(item.SortName));
                }
            }
            sortPicker.SelectedIndex = 0;

            var filterPicker = this.FindByName<SOLTENORCustomPicker>("FilterPicker");
            var fieldPicker = this.FindByName<SOLTENORCustomPicker>("FieldPicker");
            // Because None is added first, the translated filter names start at index 1 and the
            // default selection means no filter.
            filterPicker.Items.Add(Lang.GetText("RESULT_HISTORY_SORT_NONE"));//first item is always 'None'

            foreach (var item in viewModel.FilterList)
            {
                if (!filterPicker.Items.Contains(item.FilterName))
                {
                    filterPicker.Items.Add(Lang.GetText(item.FilterName));
                }
            }
            filterPicker.SelectedIndex = 0;

            // Attached only once, because CreatePicker runs only on the first filter tap.
            filterPicker.SelectedIndexChanged += (sender, e) =>
            {
                viewModel = (BindingContext as ResultHistoryViewModel);
                // The picker items and the view model's field list are both emptied before
                // GetFilterFields refills FilterFieldList, so fields from a previously chosen
                // filter do not remain.
                fieldPicker.Items.Clear();
                viewModel.FilterFieldList.Clear();
                viewModel.GetFilterFields();

                foreach (var item in viewModel.FilterFieldList)
                {
                    if (!fieldPicker.Items.Contains(item))
                    {
                        fieldPicker.Items.Add(item);
                    }
                }
                // The first field is selected after each rebuild.
                fieldPicker.SelectedIndex = 0;
            };
        }

        /// <summary>
        /// Fixed Regional Injection
        /// </summary>
        /// <returns>Region Name</returns>
        public string GetRegionName()
        {
            return RegionConstants.Detail; // Main
        }

        /// <summary>
        /// Item Tapped Handler (See ResultHistoryPage.xaml)
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Parameters</param>
        public void ItemTapped(object sender, ItemTappedEventArgs args)
        {
            // Later taps are ignored until OnAppearing clears the flag.
            if (resultDetailOpen.Equals(false))
            {
                var viewModel = (BindingContext as ResultHistoryViewModel);
                // The cast is direct, so the list must be bound to ResultHistoryListItem objects;
                // any other item type throws InvalidCastException.
                var item = (ResultHistoryListItem)args.Item;
                viewModel.ShowItemDetail(item.Model);
                resultDetailOpen = true;
                _logger.Log(LogLevel.Information, "ResultHistoryPage: Result Detail Shown");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resets the guard so that a result can be opened again after returning from the
            // detail view.
            resultDetailOpen = false;
        }
        /// <summary>
        /// Delete Local Result Handler
        /// </summary>
        public async void OnDelete(object sender, EventArgs e)
        {
            var confirmation = await Application.Current.MainPage.DisplayAlert(Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_TITLE"),
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_MESSAGE"),
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_CONFIRM"),
                Lang.GetText("RESULT_HISTORY_DELETE_SINGLE_ALERT_CANCEL"));

            if (!confirmation)
            {
                return;
            }
            else
            {
                // The sender is the row's context MenuItem, whose CommandParameter carries the
                // list item to delete.
                var item = ((MenuItem)sender).CommandParameter as ResultHistoryListItem;

                var viewModel = (BindingContext as ResultHistoryViewModel);
                await viewModel.DeleteSingle(item.Model);
                _logger.Log(LogLevel.Debug, "ResultHistoryPage: Local Result Deleted");
            }
        }
    }
}
