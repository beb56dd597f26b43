using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    /// <summary>
    /// The ViewModel for the PluginFramework Results History page.
    /// </summary>
    public class ResultHistoryViewModel : MvxViewModel
    {
        private Assembly _runningAssembly;
        private string _assemblyName;
        private string _jsonFilterString;
        private string _jsonSortString;

        private bool isAuthenticated;
        private string authenticatedName; 
        private IResultRepository<ApplicationResultModel> _resultRepository;
        private ILoggerService _logger;

        private IMvxCommand _cancelCommand;
        private IMvxCommand _filterCommand;
        private List<BaseFilter> _filterList;
        private List<BaseSort> _sortList;
        private bool _showAlert;
        private bool _isLoading;
        private int _scheduledTestCount;

        private ObservableCollection<ApplicationResultModel> _results;
        private ObservableCollection<ResultHistoryListItem> _filteredResults;
        private List<string> _filterFieldList;

        private int _selectedFilter;
        private int _selectedSort;
        private int _selectedField;
        private bool _isSort;
        private bool _isFilter;
        public ApplicationResultModel _selectedItem;
        private IMvxCommand _pullRefreshCommand;
        private IMvxCommand _scheduledTestPageCommand;
        bool _isBusy;

        /// <summary>
        /// Constructor that initializes providers.
        /// </summary>
        public ResultHistoryViewModel()
        {
            IsLoading = true;
            _logger = Soltenor.Resolve<ILoggerService>();
            _resultRepository = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
            Results = new ObservableCollection<ApplicationResultModel>();

            // Sets JsonFileName to the value in resourceproxy
            var filtersFileName = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("FiltersFileName");
            var sortsFileName = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("SortsFilesName");

            // A missing sorts resource name falls back to "sortoptions.json". The filters name has
            // no such fallback.
            if (string.IsNullOrEmpty(sortsFileName))
            {
                Soltenor.Resolve<ILoggerService>().Print("--------RESULTHISTORYPAGE \"SortsFilesName\"  MISSING FROM FORMSAPP--------");
                sortsFileName = "sortoptions.json";
            }

            _filterList = new List<BaseFilter>();
            _filterFieldList = new List<string>();

            // Initalizes filters based on filter json file.
            _runningAssembly = SOLTENORApplicationCore.Assembly;
            _assemblyName = _runningAssembly.GetName().Name;
            using (StreamReader JsonReader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName+".Resources."+filtersFileName)))
            {
                _jsonFilterString = JsonReader.ReadToEnd();
                // populate _filterList
                FilterList = JsonConvert.DeserializeObject<List<BaseFilter>>(_jsonFilterString);
            }

            Stream sortStream = _runningAssembly.GetManifestResourceStream(_assemblyName+".Resources."+sortsFileName);


            // If the sorts resource is missing, the page uses two built-in Timestamp sorts, newest
            // first and oldest first.
            if(sortStream != null)
            {
                using (StreamReader JsonReader = new StreamReader(sortStream))
                {
                    _jsonSortString = JsonReader.ReadToEnd();
                    // populate the _sortList
                    SortList = JsonConvert.DeserializeObject<List<BaseSort>>(_jsonSortString);
                }
            }
            else
            {
                Soltenor.Resolve<ILoggerService>().Print("--------RESULTHISTORYPAGE SORTOPTIONS FILE NOT FOUND--------");
                Soltenor.Resolve<ILoggerService>().Print("----------------LOADING DEFAULT SORT OPTIONS----------------");
                
                SortList = new List<BaseSort>
                {
                    new BaseSort { SortName = "RESULT_HISTORY_SORT_NEWEST_FIRST", ResultField = "Timestamp", Order = "DSC", ClassType = "ApplicationResultModel" },
                    new BaseSort { SortName = "RESULT_HISTORY_SORT_OLDEST_FIRST", ResultField = "Timestamp", Order = "ASC", ClassType = "ApplicationResultModel" },
                };
            }

            var Authentication = Soltenor.ResolveFirst<IAuthentication>();
            // The owner key that results are matched against is the device ID when there is no
            // authentication, and the session username under OAuth 2.0. For any other method
            // authenticatedName stays null.
            switch (Authentication.AuthMethod)
            {
                case AuthenticationMethod.NoAuthenticationMethod:
                    isAuthenticated = false;
                    authenticatedName = Soltenor.ResolveFirst<IDeviceInformation>().DeviceID;
                    break;
                case AuthenticationMethod.Oauth2_0:
                    isAuthenticated = true;
                    authenticatedName = Authentication.CurrentSession.Username;
                    break;
            }

            FilteredResults = new ObservableCollection<ResultHistoryListItem>();
        }

        /// <summary>
        /// Initializes the page and calls LoadTestResults.
        /// </summary>
        /// <returns>Task completion object.</returns>
        public override async Task Initialize()
        {
            await base.Initialize();
            // Results load before the scheduled-test count, and each runs off the UI thread.
            await Task.Run(LoadTestResults);
            await Task.Run(LoadScheduledTestInfo);
        }
        /// <summary>
        /// The cancel command to close the pop up.
        /// </summary>
        public IMvxCommand CancelCommand
        {
            get { return _cancelCommand = _cancelCommand ?? new MvxCommand(DoCancelCommand); }
        }

        /// <summary>
        /// The filter command that calls methods to filter/sort and close the pop up.
        /// </summary>
        public IMvxCommand FilterCommand
        {
            get { return _filterCommand = _filterCommand ?? new MvxCommand(DoFilterCommand); }
        }

        /// <summary>
        /// Filter option list.
        /// </summary>
        public List<BaseFilter> FilterList
        {
            get => _filterList;
            set
            {
                _filterList = value;
                RaisePropertyChanged(() => FilterList);
            }
        }

        /// <summary>
        /// Sort option list.
        /// </summary>
        public List<BaseSort> SortList
        {
            get => _sortList;
            set
            {
                _sortList = value;
                RaisePropertyChanged(() => SortList);
            }
        }

        /// <summary>
        /// ShowAlert is a variable that shows the filter/sort pop up when it is true and hides it when otherwise.
        /// </summary>
        public bool ShowAlert
        {
            get => _showAlert;
            set
            {
                _showAlert = value;
                RaisePropertyChanged(() => ShowAlert);
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
            // A change is raised only when the value actually differs.
            if(_isLoading != value)
                {
                    _isLoading = value;
                    RaisePropertyChanged(() => IsLoading);
                }
            }
        }

        /// <summary>
        /// ScheduleTestCount of a specific user.
        /// </summary>

        public int ScheduledTestsCount
        {
            get => _scheduledTestCount;
            set
            {
                _scheduledTestCount = value;
                RaisePropertyChanged(() => ScheduledTestsCount);
                RaisePropertyChanged(() => ScheduledTestsLabel);
            }
        }
        /// <summary>
        /// ScheduleTestLabel of a specific user.
        /// </summary>
        public string ScheduledTestsLabel => String
                .Format(Soltenor.Resolve<ILanguageProvider>().GetText("SCHEDULED_TEST_LABEL_FORMAT"), ScheduledTestsCount);

        /// <summary>
        /// SortByText to be displayed and translated on the sorting pop up.
        /// </summary>
        public string SortByText => Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HISTORY_SORT_MODAL_TEXT");

        /// <summary>
        /// FilterByText to be displayed and translated on the filter pop up.
        /// </summary>
        public string FilterByText => Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HISTORY_FILTER_MODAL_TEXT");

        /// <summary>
        /// CancelButtonText to be displayed and translated on the cancel button on the pop up.
        /// </summary>
        public string CancelButtonText => Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HISTORY_CANCEL_MODAL_BUTTON");

        /// <summary>
        /// FilterButtonText to be displayed and translated on the filter&amp;sort button on the pop up.
        /// </summary>
        public string FilterButtonText => Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HISTORY_CONFIRM_MODAL_BUTTON");

        public string LoadingOverlayText => Soltenor.Resolve<ILanguageProvider>().GetText("LOADING_OVERLAY_TEXT");

        /// <summary>
        /// ResultRepository is used to Add, Delete and Query test results.
        /// </summary>
        public IResultRepository<ApplicationResultModel> ResultRepository { get => _resultRepository; }

        /// <summary>
        /// The observable collection of all test results.
        /// </summary>
        public ObservableCollection<ApplicationResultModel> Results
        {
            get => _results;
            set
            {
                _results = value;
                // Setting Results always rebuilds FilteredResults. Any filter or sort applied
                // earlier is therefore dropped.
                FilteredResults = ResultModelToListItem(_results);
                RaisePropertyChanged(() => Results);
            }
        }

        /// <summary>
        /// Observable collection of a filtered list of results
        /// </summary>
        public ObservableCollection<ResultHistoryListItem> FilteredResults
        {
            get => _filteredResults;
            set
            {
                _filteredResults = value;
                RaisePropertyChanged(() => FilteredResults);
            }
        }

        /// <summary>
        /// Method to load the number of scheduled test for the current user.
        /// </summary>
        /// <returns>Task</returns>
        private async Task LoadScheduledTestInfo()
        {
            IScheduledTests scheduledTests = null;
            // If no IScheduledTests is registered, the count simply stays at 0.
            if (!Soltenor.TryResolveFirst<IScheduledTests>(out scheduledTests))
            {
                return;
            }

            int count = await scheduledTests.NumberOfDueTests();

            // The count is set on the main thread, because it raises property changes that bound
            // views react to.
            if (MainThread.IsMainThread)
            {
                ScheduledTestsCount = count;
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => ScheduledTestsCount = count);
            }
        }

        /// <summary>
        /// Method to create a query to the ResultRepository, the returned results is stored in Results.
        /// </summary>
        /// <returns>Task completion object.</returns>
        public async Task LoadTestResults()
        {
            IsLoading = true;
            var Authentication = Soltenor.ResolveFirst<ISettingsHandler>();

            // Newest results come first. This order is also what the list shows before any sort is
            // applied.
            var query = string.Format("SELECT * FROM {0} ORDER BY Timestamp DESC", nameof(ApplicationResultModel));

            // ConfigureAwait(false) means the code after this can run off the UI thread. That
            // includes the Results setter and its property-changed notifications.
            var results = await _resultRepository.ExecuteQueryAsync(query).ConfigureAwait(false);
            ObservableCollection<ApplicationResultModel> _temp = new ObservableCollection<ApplicationResultModel>();

            foreach (var item in results)
            {
                // Only results whose AuthorisationID matches the current owner key are shown.
                if (item.AuthorisationID == authenticatedName){
                    _temp.Add(item);
                }
            }

            Results = _temp;
            IsLoading = false;
        }

        /// <summary>
        /// Method to determine how the test result should be displayed based on the tests sent ReaderType.
        /// </summary>
        /// <param name="model">ApplicationResultModel</param>
        public void ShowItemDetail(ApplicationResultModel model)
        {
            // Manual and Biocide readings do not open a detail view.
            if (model.ReaderType == "Manual" || model.ReaderType == "Biocide") return;

            var resultHandler = Soltenor.Resolve<IPluginFactoryGeneric>().Create<IResultHandler>("SOLTENOR.Plugin.LateralFlowResultHandler.LateralFlowResultHandler");

            if (model.TestStripsJson != null)
            {
                try
                {
                    // TestStripsJson is read first as a list of strips. If that fails, it is read
                    // as a whole ApplicationResultModel, which is the older stored format. If both
                    // fail, the error is only logged.
                    var newObj = JsonConvert.DeserializeObject<List<LateralFlowTestStrip>>(model.TestStripsJson);
                    model.TestStrips = newObj;
                }
                catch
                {
                    try
                    {
                        var oldObj = JsonConvert.DeserializeObject<ApplicationResultModel>(model.TestStripsJson);
                        model.TestStrips = oldObj.TestStrips;
                        _logger.Print("Result TestStripsJson in the old format");
                    }
                    catch
                    {
                        _logger.Print("Result TestStripsJson is invalid");
                    }
                }
            }

            if (model.BarcodeJson != null)
            {
                var newObj = JsonConvert.DeserializeObject<List<string>>(model.BarcodeJson);
                model.Barcode = newObj;
            }

            if (model.TimeStampInfoJson != null)
            {
                var newObj = JsonConvert.DeserializeObject<TimeStampInfo>(model.TimeStampInfoJson);
                model.TimeStampInfo = newObj;
            }

            if (model.CollectionDataJson != null)
            {
                var newObj = JsonConvert.DeserializeObject<List<CollectionData>>(model.CollectionDataJson);
                model.CollectionData = newObj;
            }

            if (model.SVTResultJson != null)
            {
                var newObj = JsonConvert.DeserializeObject<ColourTestResult>(model.SVTResultJson);
                model.SVTResult = newObj;
            }

            if (model.ResultDataJson != null)
            {
                var newObj = JsonConvert.DeserializeObject<Dictionary<string, string>>(model.ResultDataJson);
                model.ResultData = newObj;
            }

            if (model.QuestionnaireDataJson != null)
            {
                var newObj = JsonConvert.DeserializeObject<QuestionnaireData>(model.QuestionnaireDataJson);
                model.QuestionnaireData = newObj;
            }
            
            

            resultHandler.DisplayResult(model);
        }

        /// <summary>
        /// Deletes all results from the repo and clears the observable collection used to populate the page.
        /// </summary>
        /// <returns>Task</returns>
        public async Task DeleteAll()
        {
            List<ApplicationResultModel> list = new List<ApplicationResultModel>();
            String assemblyName = Soltenor.ResolveFirst<IDeviceInformation>().DeviceID;
            // Results is copied first, so the collection being looped over is not the one cleared
            // afterwards.
            foreach (var testResult in Results){ list.Add(testResult); }

            foreach (var testResult in list)
            {
                // Only the current owner's results are deleted. Equals is called on
                // AuthorisationID, so a null ID would throw.
                if (testResult.AuthorisationID.Equals(authenticatedName))
                    await _resultRepository.DeleteAsync(testResult);
            }
            // Both collections are cleared in place rather than reloaded from the repository.
            Results.Clear();
            FilteredResults.Clear();
        }

        /// <summary>
        /// Deletes a single results from the repo and clears the observable collection used to populate the page. also calls LoadTestResults to re-populate the collection
        /// </summary>
        /// <returns>Task</returns>
        public async Task DeleteSingle(ApplicationResultModel model)
        {
            ObservableCollection<ApplicationResultModel> list = new ObservableCollection<ApplicationResultModel>();
            String assemblyName = Soltenor.ResolveFirst<IDeviceInformation>().DeviceID;
            foreach (var testResult in Results) { list.Add(testResult); }
           

            foreach (var testResult in list)
            {
                // Only the entry equal to model and owned by the current user is deleted, and the
                // list is then reloaded from the repository.
                if (testResult.AuthorisationID.Equals(authenticatedName) && testResult.Equals(model))
                    await _resultRepository.DeleteAsync(testResult);
            }
            await LoadTestResults();
        }

        /// <summary>
        /// Observable list of filter options.
        /// </summary>
        public List<string> FilterFieldList
        {
            get => _filterFieldList;
            set
            {
                _filterFieldList = value;
                RaisePropertyChanged(() => FilterFieldList);
            }
        }

        /// <summary>
        /// Method that gets the filter options from results.
        /// </summary>
        public void GetFilterFields()
        {
            if (SelectedFilter > 0)
            {
                // SelectedFilter is shifted down by one because index 0 means "no filter". A value
                // of 3 therefore picks FilterList[2].
                var filterField = FilterList[SelectedFilter - 1].ResultField;
                foreach (var result in Results)
                {
                    ApplicationResultModel newModel = result;
                    PropertyInfo prop = newModel.GetType().GetProperty(filterField);

                    if (prop != null)
                    {
                        string Output = FilterText(prop, prop.GetValue(newModel));

                        // Values are added only once, so each distinct value shows a single time
                        // in the picker. Entries are added to the existing list and never removed
                        // here.
                        if (Output != null && !_filterFieldList.Contains(Output))
                        {
                            _filterFieldList.Add(Output);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Utility method to convert ObservableCollection of ApplicationResultModel objects to ObservableCollection of ResultHistoryListItem objects
        /// </summary>
        /// <param name="collection">ObservableCollection of ApplicationResultModel</param>
        /// <returns>ObservableCollection of ResultHistoryListItem</returns>
        private ObservableCollection<ResultHistoryListItem> ResultModelToListItem(ObservableCollection<ApplicationResultModel> collection)
        {
            ObservableCollection<ResultHistoryListItem> ResultList = new ObservableCollection<ResultHistoryListItem> { };
            foreach (var Result in collection)
            {
                ResultList.Add(new ResultHistoryListItem(Result));
            }
            return ResultList;
        }

        /// <summary>
        /// A result's text under a filter: a date by its short date text, so all results from the
        /// same day are one value (in the current culture's date format); Interpretations by the
        /// Classification of its first entry, none for an empty or missing collection; any other
        /// value by ToString().
        /// </summary>
        private static string FilterText(PropertyInfo property, object value)
        {
            if (property.PropertyType.Equals(typeof(DateTime)))
                return ((DateTime)value).ToShortDateString();
            if (property.Name == "Interpretations")
                return (value as ObservableCollection<LateralFlowInterpretation>)?.FirstOrDefault()?.Classification;
            return value?.ToString();
        }

        private static object GetJsonSortValue<T>(string json, PropertyInfo property) where T : class
        {
            var parsed = json == null ? null : JsonConvert.DeserializeObject<T>(json);
            return parsed == null ? null : property.GetValue(parsed);
        }

        /// <summary>
        /// Method that close the sort/filter PopUp.
        /// </summary>
        private void DoCancelCommand()
        {
            ShowAlert = false;
        }

        /// <summary>
        /// Method that filters, sorts and close the sort/filter PopUp.
        /// </summary>
        private void DoFilterCommand()
        {
            // Index 0 stands for "no filter", so the full result set is rebuilt before sorting.
            if (SelectedFilter == 0)
            {
                FilteredResults = new ObservableCollection<ResultHistoryListItem>(ResultModelToListItem(Results));
            }
            else
            {
                
                var selectedFilter = FilterList[SelectedFilter - 1]; // FilterObject containing the selected filter option
                // When the field list is empty, FilteredResults is left exactly as it was, and the
                // sort below reorders whatever it already holds.
                if (FilterFieldList.Count() != 0)
                {
                    var fieldText = FilterFieldList[SelectedField]; // String containg the value to filter the Result List by
                    // FilteredResults is cleared and refilled rather than replaced. The sort pass
                    // below reorders this same collection instance.
                    FilteredResults.Clear();
                    foreach (var result in Results)
                    {
                        ApplicationResultModel newModel = result;
                        PropertyInfo filterProperty = typeof(ApplicationResultModel).GetProperty(selectedFilter.ResultField);
                        var value = filterProperty?.GetValue(newModel);

                        if (filterProperty != null && value != null)
                        {
                            // The same text that GetFilterFields put into FilterFieldList, so the two
                            // compare like with like.
                            string Output = FilterText(filterProperty, value);

                            if (Output != null && Output.Equals(fieldText))
                            {
                                FilteredResults.Add(new ResultHistoryListItem(result));
                            }
                        }
                    }
                }
                _logger.Log(LogLevel.Information, "ResultHistoryPage: Results Filtered");
            }

            // SelectedSort is used directly as an index, with no offset. Unlike filters, there is
            // no "none" entry.
            BaseSort baseSort = SortList[SelectedSort]; // What should the Results be sorted by
            Type objectType = null; // Class where the SortProperty belongs
            PropertyInfo sortProp = null; // The Property used to populate OrderBy
            List<ResultHistoryListItem> SortedResults = new List<ResultHistoryListItem>();
            // ClassType picks where the sort key comes from: either the model itself or a JSON
            // blob on the model that is parsed for each comparison. If ClassType matches none of
            // the branches, SortedResults stays empty and the reorder loop below does nothing.
            if (baseSort.ClassType.Equals("ApplicationResultModel"))
            {
                objectType = typeof(ApplicationResultModel);
                sortProp = objectType.GetProperty(baseSort.ResultField);

                if (baseSort.Order.Equals("DSC"))
                {
                    SortedResults = FilteredResults.OrderByDescending(x => sortProp.GetValue(x.Model)).ToList();
                }
                else
                {
                    SortedResults = FilteredResults.OrderBy(x => sortProp.GetValue(x.Model)).ToList();
                }
            }
            if (baseSort.ClassType.Equals("BellelixResult"))
            {
                objectType = typeof(BellelixResult);
                sortProp = objectType.GetProperty(baseSort.ResultField);

                if (baseSort.Order.Equals("DSC"))
                {
                    // Every key lookup deserializes BellelixResultJson again, so the sort cost
                    // grows with the JSON parsing work.
                    SortedResults = FilteredResults.OrderByDescending(x => GetJsonSortValue<BellelixResult>(x.Model.BellelixResultJson, sortProp) ).ToList();

                }
                else
                {
                    SortedResults = FilteredResults.OrderBy(x => GetJsonSortValue<BellelixResult>(x.Model.BellelixResultJson, sortProp) ).ToList();
                }
            }
            if (baseSort.ClassType.Equals("ColourTestResult"))
            {
                objectType = typeof(ColourTestResult);
                sortProp = objectType.GetProperty(baseSort.ResultField);

                if (baseSort.Order.Equals("DSC"))
                {
                    // The sort key is read from the parsed SVTResultJson, and it is parsed again
                    // on every lookup.
                    SortedResults = FilteredResults.OrderByDescending( x => GetJsonSortValue<ColourTestResult>( x.Model.SVTResultJson, sortProp ) ).ToList();

                }
                else
                {
                    SortedResults = FilteredResults.OrderBy( x => GetJsonSortValue<ColourTestResult>( x.Model.SVTResultJson, sortProp ) ).ToList();

                }
            }

            // Replace the list in an order efficient way
            for (int i = 0; SortedResults.Count > i; )
            {
                if (!FilteredResults[i].Equals(SortedResults[i]))
                {
                    // Move it
                    var MovingObject = FilteredResults[i];
                    FilteredResults.RemoveAt(i);
                    // The target index comes from SortedResults. Both lists hold the same items,
                    // so IndexOf finds every moved item, and reference equality is enough unless
                    // ResultHistoryListItem overrides Equals.
                    FilteredResults.Insert(SortedResults.IndexOf(MovingObject), MovingObject);
                }
                else
                {
                    i++;
                }
            }

            _logger.Log(LogLevel.Information, "ResultHistoryPage: Results Filtered/Sorted");
            ShowAlert = false;
        }

        public int SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                _selectedFilter = value;
                RaisePropertyChanged(() => SelectedFilter);
            }
        }

        public int SelectedSort
        {
            get => _selectedSort;
            set
            {
                _selectedSort = value;
                RaisePropertyChanged(() => SelectedSort);
            }
        }

        public int SelectedField
        {
            get => _selectedField;
            set
            {
                _selectedField = value;
                RaisePropertyChanged(() => SelectedField);
            }
        }

        public bool IsSort
        {
            get => _isSort;
            set
            {
                _isSort = value;
                RaisePropertyChanged(() => IsSort);
            }
        }

        public bool IsFilter
        {
            get => _isFilter;
            set
            {
                _isFilter = value;
                RaisePropertyChanged(() => IsFilter);
            }
        }
        public ApplicationResultModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// Method to refresh PullRefresh.
        /// </summary>
        public IMvxCommand PullRefreshCommand
        {
            // The command can run only while IsBusy is false. Nothing here asks the command to
            // re-check that condition when IsBusy changes.
            get { return _pullRefreshCommand = _pullRefreshCommand ?? new MvxAsyncCommand(DoPullRefreshCommand,() => !IsBusy); }
        }

        /// <summary>
        /// Command to launch Scheduled Test Page.
        /// </summary>
        public IMvxCommand ScheduledTestPageCommand
        {
            get
            {
                return _scheduledTestPageCommand = _scheduledTestPageCommand ?? new MvxCommand(ScheduledTestPageCommandAction);
            }
        }

        /// <summary>
        /// Method to launch Scheduled Test Page.
        /// </summary>
        public void ScheduledTestPageCommandAction()
        {
            var scheduledTests = Soltenor.ResolveFirst<IScheduledTests>();
            scheduledTests.OpenScheduledTests();
        }

        /// <summary>
        /// Method to check IsBusy.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Method that checks and run Task available that refreshes and save Test Results.
        /// and calls LoadTestResults to repopulate the list with the now refreashed stored test results.
        /// </summary>
        private async Task DoPullRefreshCommand()
        {
            // IsBusy is cleared whether or not the refresh and the reload finish without throwing.
            IsBusy = true;
            try
            {
                var refreshResults = Soltenor.ResolveFirst<IRefreshResultTask>();
                // The server refresh runs first, so the reload that follows reads the newly stored
                // results.
                await refreshResults.RunTask();
                await LoadTestResults();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
