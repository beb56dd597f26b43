/*
 * A view model for the list of result items. ShowPage stores the downloaded model and a flag in
 * static fields, then navigates to a new instance whose Init copies the model's items into an
 * observable collection for binding. Tapping an item opens ExtendedResultDetailViewModel with its
 * title, summary and content. DoneAction leaves for the history or a dashboard, depending on the
 * flag.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class ResultSummaryViewModel : MvxViewModel
    {
        private ILoggerService _logger;
        private ILanguageProvider languageProvider;
        private IPluginFactoryGeneric factory;
        /// <summary>
        /// Static so that the instance created by ShowViewModel can read what ShowPage stored on
        /// the calling instance.
        /// </summary>
        private static DownloadModel ResultModel;
        private static bool PostResult { get; set; }
        private ObservableCollection<DetailedResult> _results;

        private bool _isLoading;


        public ResultSummaryViewModel()
        {
            factory = Soltenor.Resolve<IPluginFactoryGeneric>();
            languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
            // Each new instance starts in the loading state until Init has filled or emptied the
            // list.
            IsLoading = true;
        }
        /// <summary>
        /// Reuses an existing collection by clearing it, and ResultModel must already be set by
        /// ShowPage. Nothing here is awaited, so it runs to the end synchronously.
        /// </summary>
        public async void Init()
        {

            if (Results == null)
            {
                Results = new ObservableCollection<DetailedResult>();
            }
            else
            {
                Results.Clear();
            }
            
            // With no items, loading ends and the list stays empty.
            if (ResultModel.results.Count == 0)
            {
                IsLoading = false;
                return;
            }
            
            foreach (var r in ResultModel.results)
            {
                Results.Add(r);
            }
            IsLoading = false;
                       
        }
        
        public ObservableCollection<DetailedResult> Results
        {
            get => _results;
            set
            {
                _results = value;
                RaisePropertyChanged(() => Results);
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        private string _pageHeader;
        /// <summary>
        /// The header text is looked up once on first read and then cached, and the read-more text
        /// below works the same way.
        /// </summary>
        public string PageHeader => _pageHeader ?? (_pageHeader = languageProvider.GetText("NORROLIX_RESULT_DETAUL_SUMMARY_PAGE_HEADER_LABEL"));

        private string _readMoreButtonText;
        public string ReadMoreButtonText => _readMoreButtonText ?? (_readMoreButtonText = languageProvider.GetText("NORROLIX_RESULT_DETAUL_SUMMARY_PAGE_READ_MORE_BUTTON"));

        public ICommand ExtendedCommand { get; set; }

        public void ExtendedAction(DetailedResult r)
        {

            // These property names must match the Init parameter names of
            // ExtendedResultDetailViewModel.
            ShowViewModel<ExtendedResultDetailViewModel>(new { ExpandedTitle = r.Title, ExpandedSummary = r.Summary, ExpandedBlurb = r.Content });

        }

        public ICommand DoneCommand { get; set; }

        public void DoneAction()
        {
            var dashboard = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("DashboardChoice", "Panel");
            
            // A true flag opens the result history and a false flag starts a dashboard. This is
            // the reverse of the mapping in InvalidScanViewModel, and here the resource value is
            // used as the name without a suffix.
            if (PostResult)
            {
                var rhplugin = Soltenor.ResolveFirst<IResultHistoryStart>();
                rhplugin.StartViewModel();
            }
            else
            {
                var start = factory.CreateByNameOrDefault<IBasicDashboardStart>(dashboard);

                start.Start();
            }
        }

        public void ShowPage(DownloadModel model, bool postResult)
        {
            ResultModel = model;
            PostResult = postResult;
            // This affects only the calling instance, since the shown instance sets its own
            // loading state.
            IsLoading = false;
            ShowViewModel<ResultSummaryViewModel>();
        }

    }
}
