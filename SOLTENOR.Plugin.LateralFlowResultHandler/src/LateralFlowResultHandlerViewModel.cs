/*
 * Backs the lateral flow result page. The constructor resolves the logger, result factory and
 * language provider, creates the result handler from its type name and takes the handler's current
 * result. Init can then mark the result as finished or switch to one entry of the handler's
 * MultiResult list. Share visibility comes from whether any share service is registered, and strip
 * detail visibility from whether the result has test strips. Commands close the page and may
 * restart the dashboard, share the result, or open strip details with the result serialized to
 * JSON.
 */
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public class LateralFlowResultHandlerViewModel : MvxViewModel
    {

        public LateralFlowResultHandlerViewModel() 
        {
            _logger = Soltenor.Resolve<ILoggerService>();
            _resultFactory = Soltenor.ResolveFirst<IResultModelFactory<ApplicationResultModel>>();
            _langProvider = Soltenor.Resolve<ILanguageProvider>();

            // Share is offered when at least one IShareResult implementation is registered: zero
            // gives false, one or more gives true.
            var results = Soltenor.ResolveAll<IShareResult<ApplicationResultModel>>().ToList();
            ShareVisible = results.Count > 0 ? true : false;

            DoneCommand = new Command(DoneAction);
            // The share command can execute only while ShareVisible is true at the moment the
            // command is evaluated.
            ShareCommand = new Command(ShareAction, () => ShareVisible);
            StripCommand = new Command(StripAction);
            
            // Setting ResultHandler also copies the handler's Result into Result, which the next
            // check reads; a null handler Result makes that check throw.
            ResultHandler = new GenericFactory().Create<IResultHandler>("SOLTENOR.Plugin.LateralFlowResultHandler.LateralFlowResultHandler");

            if (Result.TestStrips != null)
                StripDetailVisible = true;
            else
                StripDetailVisible = false;

        }

        public bool IsFinishedResult { get; set; }

        /// <summary>
        /// PostResult becomes IsFinishedResult, which the page reads to skip saving and refreshing
        /// on exit. With MultiResult, ResultNumber indexes the handler's MultiResult list, so 0
        /// picks the first entry, and it must be within range; without MultiResult the handler's
        /// single Result stays.
        /// </summary>
        public void Init(bool PostResult, bool MultiResult, int ResultNumber)
        {
            IsFinishedResult = PostResult;

            if (MultiResult)
            {
                Result = ResultHandler.MultiResult[ResultNumber];
                StripDetailVisible = Result.TestStrips != null;
            }
        }

        public void ResetModel()
        {
        }

        private readonly IResultModelFactory<ApplicationResultModel> _resultFactory;
        private ILanguageProvider _langProvider;
        private ILoggerService _logger;

        private ApplicationResultModel _result;
        public ApplicationResultModel Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
                RaisePropertyChanged(() => Result);
            }
        }

        private IResultHandler _resultHandler;
        public IResultHandler ResultHandler
        {
            get
            {
                return _resultHandler;
            }
            set
            {
                // The handler is stored and announced before Result is replaced, so assigning a
                // handler discards any result chosen earlier by Init.
                _resultHandler = value;
                RaisePropertyChanged(() => ResultHandler);
                Result = _resultHandler.Result;
            }
        }

        private bool _shareVisible;
        public bool ShareVisible
        {
            get
            {
                return _shareVisible;
            }
            set
            {
                _shareVisible = value;
                RaisePropertyChanged(() => ShareVisible);
            }
        }

        private bool _stripDetailVisible;
        public bool StripDetailVisible
        {
            get
            {
                return _stripDetailVisible;
            }
            set
            {
                _stripDetailVisible = value;
                RaisePropertyChanged(() => StripDetailVisible);
            }
        }

        /// <summary>
        /// Each label resolves the language provider on every read and returns the text for its
        /// fixed key.
        /// </summary>
        public string OverviewText
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_OVERVIEW"); }
        }

        public string ShareText
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_SHARE"); }
        }

        public string DoneText
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_DONE"); }
        }

        public string StripDataText
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_STRIP_DATA"); }
        }

        public string NotesText
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_NOTES"); }
        }

        public ICommand DoneCommand { get; set; }
        /// <summary>
        /// Announces the displayed result and closes this view model. Only when the
        /// GenericChoreographyEnabled resource is true (default false) does it start the basic
        /// dashboard.
        /// </summary>
        private void DoneAction()
        {
            _logger.Log(LogLevel.Info, "LateralFlowResultHandlerPage: Done Pressed");
            Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORResultDisplayedMessage(this));
            Close(this);
            if (Soltenor.ResolveFirst<IResourceProxy>().GetResource("GenericChoreographyEnabled", false))
            {
                Soltenor.ResolveFirst<IBasicDashboardStart>().Start();
            }
        }

        public ICommand ShareCommand { get; set; }
        /// <summary>
        /// When CSV sharing is configured and storage write permission is missing, the user is
        /// alerted and permission is requested, but nothing is shared on that press; otherwise the
        /// result goes to the first registered share service.
        /// </summary>
        private async void ShareAction()
        {
            _logger.Log(LogLevel.Info, "LateralFlowResultHandlerPage: Share Pressed");
            bool includeCSV = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("DoesResultShareIncludeCSV");
            var _permissions = Soltenor.Resolve<IPermissionsService>();
            if (includeCSV && _permissions.HasWriteStoragePermission == false)
            {
                var title = _langProvider.GetText("RESULT_HANDLER_STORAGE_PERMISSIONS_ALERT_TITLE");
                var message = _langProvider.GetText("RESULT_HANDLER_STORAGE_PERMISSIONS_ALERT_MESSAGE");
                var button = _langProvider.GetText("RESULT_HANDLER_STORAGE_PERMISSIONS_ALERT_BUTTON");
                await Application.Current.MainPage.DisplayAlert(title, message, button);
                _logger.Log(LogLevel.Info, "LateralFlowResultHandlerPage: Share Canceled - No Storage Permission");
                _permissions.RequestStoragePermission();
            }
            else
            {
                var share = Soltenor.ResolveFirst<IShareResult<ApplicationResultModel>>();
                share.Share(Result);
            }
        }

        private ApplicationResultModel GetDeserializedModel(ApplicationResultModel model)
        {
            var resultClone = JsonConvert.DeserializeObject(model.TestStripsJson, typeof(ApplicationResultModel)) as ApplicationResultModel;

            model.TestStrips = JsonConvert.DeserializeObject(model.TestStripsJson, typeof(List<LateralFlowTestStrip>)) as List<LateralFlowTestStrip>;
            // The following lines each parse one JSON string field of the model into its typed
            // property on the returned object.
            resultClone.BellelixResult = JsonConvert.DeserializeObject(model.BellelixResultJson, typeof(BellelixResult)) as BellelixResult;
            resultClone.CollectionData = JsonConvert.DeserializeObject(model.CollectionDataJson, typeof(List<CollectionData>)) as List<CollectionData>;
            resultClone.Barcode = JsonConvert.DeserializeObject(model.BarcodeJson, typeof(List<string>)) as List<string>;
            resultClone.TimeStampInfo = JsonConvert.DeserializeObject(model.TimeStampInfoJson, typeof(TimeStampInfo)) as TimeStampInfo;
            resultClone.Interpretations = JsonConvert.DeserializeObject(model.InterpretationJson, typeof(ObservableCollection<LateralFlowInterpretation>)) as ObservableCollection<LateralFlowInterpretation>;

            return resultClone;
        }

        public ICommand StripCommand { get; set; }
        private void StripAction()
        {
            // The whole result is passed to the strip detail view as a JSON string under the
            // parameter name result.
            var jsonResult = JsonConvert.SerializeObject(Result);
            ShowViewModel<StripDetailViewModel>(new { result = jsonResult });
        }

        public ICommand ExtendedCommand { get; set; }
        /// <summary>
        /// Opens the extended detail view with the section title and its extended blurb.
        /// </summary>
        public void ExtendedAction(Results r)
        {
            ShowViewModel<ExtendedResultDetailViewModel>(new { ExpandedTitle = r.SectionTitle, ExpandedBlurb = r.ExtendedSectionBlurb });
        }

        public void ShowItemDetail(LateralFlowInterpretation model)
        {
            
        }
    }

    /// <summary>
    /// Holds text and a progress value for one result section; ExtendedAction reads SectionTitle
    /// and ExtendedSectionBlurb.
    /// </summary>
    public class Results
    {
        public string SectionTitle { get; set; }
        public double Progress { get; set; }
        public string SectionBlurb { get; set; }
        public string ExtendedSectionBlurb { get; set; }
    }

}
