/*
 * Backs a tabbed result page for a lateral flow test. The constructor creates a handler by type
 * name; the handler's setter copies its Result into this view model, and then StripDetail is built
 * with one image and interpretation per test strip. Init, called afterwards, records whether the
 * result is final and, for a multi-result set, swaps in one entry and rebuilds the strip list.
 * Commands close the page, share the result through the first registered share service once
 * storage permission allows, or pass the result as JSON to the strip detail page. Label texts are
 * looked up by key on each read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

using Newtonsoft.Json;

using Xamarin.Forms;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public class TabbedLateralFlowResultHandlerViewModel : MvxViewModel
    {
        public TabbedLateralFlowResultHandlerViewModel()
        {
            StripDetail = new ObservableCollection<StripInterpretation>();

            _resultFactory = Soltenor.ResolveFirst<IResultModelFactory<ApplicationResultModel>>();

            _langProvider = Soltenor.Resolve<ILanguageProvider>();

            var shareResults = Soltenor.ResolveAll<IShareResult<ApplicationResultModel>>().ToList();
            // Sharing is offered only when at least one share service is registered. This is
            // decided once here, and ShareCommand's can-execute check reads the same flag.
            ShareVisible = shareResults.Count > 0;

            DoneCommand = new Command(DoneAction);
            ShareCommand = new Command(ShareAction, () => ShareVisible);
            StripCommand = new Command(StripAction);

            // Must run before FillStripDetail, because the ResultHandler setter assigns Result
            // from the handler and FillStripDetail reads Result, which would otherwise still be
            // null.
            ResultHandler = new GenericFactory().Create<IResultHandler>("SOLTENOR.Plugin.LateralFlowResultHandler.LateralFlowResultHandler");

            //Set LFT strip images and interpretations
            FillStripDetail();
        }

        /// <summary>
        /// Fills StripDetail from Result: one entry per strip, or none, with the section hidden, when
        /// the result has no strip list.
        /// </summary>
        void FillStripDetail()
        {
            LateralFlowTestResult lftResult = Result;

            // A null strip list hides the section and adds nothing, while an empty list shows the
            // section with no rows.
            if (lftResult.TestStrips == null)
            {
                StripDetailVisible = false;
            }
            else
            {
                StripDetailVisible = true;
                LateralFlowTestInterpretedResult intResult = Result;

                for (int stripNumber = 0; stripNumber < lftResult.TestStrips.Count; stripNumber++)
                {
                    var stripInterpretation = new StripInterpretation();
                    stripInterpretation.Base64Img = lftResult.TestStrips[stripNumber].StripImageBase64;
                    // Interpretations is indexed by strip position, so it needs at least as many
                    // entries as TestStrips. For example, the row for strip 2 pairs TestStrips[2]
                    // with Interpretations[2].
                    stripInterpretation.Interpretation = intResult.Interpretations[stripNumber];
                    stripInterpretation.TestType = intResult.Interpretations[stripNumber].Name;
                    StripDetail.Add(stripInterpretation);
                }
            }
        }

        /// <summary>
        /// Set only by Init from its PostResult argument.
        /// </summary>
        public bool IsFinishedResult { get; set; } = false;

        /// <summary>
        /// When MultiResult is true, Result is replaced by the entry at ResultNumber, after the
        /// constructor has already built StripDetail from the handler's single Result, so the strip
        /// list is rebuilt here from the new Result.
        /// </summary>
        public void Init(bool PostResult, bool MultiResult, int ResultNumber)
        {
            IsFinishedResult = PostResult;
            if (MultiResult)
            {
                Result = ResultHandler.MultiResult[ResultNumber];
                // Clear first, since FillStripDetail only appends, and the constructor's rows
                // would otherwise stay in front of the new ones.
                StripDetail.Clear();
                FillStripDetail();
            }
        }

        public void ResetModel()
        {
        }

        LateralFlowInterpretation _overallResult;

        public LateralFlowInterpretation OverallResult
        {
            get { return _overallResult; }
            set
            {
                _overallResult = value;
                RaisePropertyChanged(() => OverallResult);
            }
        }

        // Strip Detail Observable Collection
        ObservableCollection<StripInterpretation> _stripDetail;
        public ObservableCollection<StripInterpretation> StripDetail
        {
            get
            {
                return _stripDetail;
            }
            set
            {
                _stripDetail = value;
                RaisePropertyChanged(() => StripDetail);
            }
        }

        // Result Model
        private ApplicationResultModel _result;
        private readonly IResultModelFactory<ApplicationResultModel> _resultFactory;
        private ILanguageProvider _langProvider;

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

        // Handler
        private IResultHandler _resultHandler;
        public IResultHandler ResultHandler
        {
            get
            {
                return _resultHandler;
            }
            set
            {
                _resultHandler = value;
                RaisePropertyChanged(() => ResultHandler);
                // Setting the handler also overwrites Result with the handler's own Result, so any
                // Result assigned earlier is replaced.
                Result = _resultHandler.Result;
            }
        }

        bool _shareVisible;
        public bool ShareVisible
        {
            get { return _shareVisible; }
            set
            {
                _shareVisible = value;
                RaisePropertyChanged(() => ShareVisible);
            }
        }

        bool _stripDetailVisible;
        public bool StripDetailVisible
        {
            get { return _stripDetailVisible; }
            set
            {
                _stripDetailVisible = value;
                RaisePropertyChanged(() => StripDetailVisible);
            }
        }

        //Language Provided Strings
        public string OverviewText => Soltenor.Resolve<ILanguageProvider>()
            .GetText("RESULT_HANDLER_PAGE_OVERVIEW");

        /// <summary>
        /// Each text getter resolves ILanguageProvider again on every read instead of using
        /// _langProvider, and returns the text for its key.
        /// </summary>
        public string ShareText => Soltenor.Resolve<ILanguageProvider>()
            .GetText("RESULT_HANDLER_PAGE_SHARE");

        public string DoneText => Soltenor.Resolve<ILanguageProvider>()
            .GetText("RESULT_HANDLER_PAGE_DONE");

        public string StripDataText => Soltenor.Resolve<ILanguageProvider>()
            .GetText("RESULT_HANDLER_PAGE_STRIP_DATA");

        public string NotesText => Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_NOTES");

        #region Done Command
        public ICommand DoneCommand { get; set; }

        private void DoneAction()
        {
            // Asks MvvmCross to close this view model's page.
            Close(this);
        }
        #endregion

        #region Share Command
        public ICommand ShareCommand { get; set; }

        private async void ShareAction()
        {
            bool doesCSVShareInclude = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("DoesResultShareIncludeCSV");
            IPermissionsService _permissions = Soltenor.Resolve<IPermissionsService>();
            // Storage permission matters only when the share includes a CSV file. Without it, the
            // user sees an alert after which the permission is requested, and nothing is shared on
            // this press; sharing happens on a later press once the permission is held.
            if (doesCSVShareInclude && !_permissions.HasWriteStoragePermission)
            {
                string title = _langProvider.GetText("RESULT_HANDLER_STORAGE_PERMISSIONS_ALERT_TITLE");
                string message = _langProvider.GetText("RESULT_HANDLER_STORAGE_PERMISSIONS_ALERT_MESSAGE");
                string button = _langProvider.GetText("RESULT_HANDLER_STORAGE_PERMISSIONS_ALERT_BUTTON");
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, button);
                _permissions.RequestStoragePermission();
            }
            else
            {
                // ResolveFirst takes only the first registered share service, even when several
                // are registered.
                Soltenor.ResolveFirst<IShareResult<ApplicationResultModel>>().Share(Result);
            }
        }

        private ApplicationResultModel GetDeserializedModel(ApplicationResultModel model)
        {
            var result = JsonConvert.DeserializeObject(model.TestStripsJson, typeof(ApplicationResultModel)) as ApplicationResultModel;

            model.TestStrips = JsonConvert.DeserializeObject(model.TestStripsJson, typeof(List<LateralFlowTestStrip>)) as List<LateralFlowTestStrip>;
            result.BellelixResult = JsonConvert.DeserializeObject(model.BellelixResultJson, typeof(BellelixResult)) as BellelixResult;
            result.CollectionData = JsonConvert.DeserializeObject(model.CollectionDataJson, typeof(List<CollectionData>)) as List<CollectionData>;
            result.Barcode = JsonConvert.DeserializeObject(model.BarcodeJson, typeof(List<string>)) as List<string>;

            result.TimeStampInfo = JsonConvert.DeserializeObject(model.TimeStampInfoJson, typeof(TimeStampInfo)) as TimeStampInfo;

            result.Interpretations = JsonConvert.DeserializeObject(model.InterpretationJson, typeof(ObservableCollection<LateralFlowInterpretation>)) as ObservableCollection<LateralFlowInterpretation>;

            return result;
        }


        #endregion

        #region StripDetail Command used internally when in the child shares (different pages)

        public ICommand StripCommand { get; set; }

        private void StripAction()
        {
            // The whole Result is passed as a JSON string because the navigation parameter named
            // result reaches StripDetailViewModel as plain text.
            string serialisedResult = JsonConvert.SerializeObject(Result);

            ShowViewModel<StripDetailViewModel>(new
            {
                result = serialisedResult
            });
        }
        #endregion

        public void ShowItemDetail(LateralFlowInterpretation model)
        {
        }
    }

    /// <summary>
    /// One row of the strip list: the strip's base64 image, the interpretation at the same index,
    /// and that interpretation's Name copied into TestType.
    /// </summary>
    public class StripInterpretation
    {
        public LateralFlowInterpretation Interpretation { get; set; }
        public string TestType { get; set; }
        public string Base64Img { get; set; }
    }
}
