/*
 * Drives lateral-flow test readings: it gets a result from an interpreter and analysis agent,
 * merges the caller's model, build, device, barcode, geolocation and timing data into it, saves it
 * to the result repository (and, when enabled, a CSV file) and opens a result page. GetNewResult
 * is the core path: scan-window key, new UUID and user ID, optional barcode read and checks,
 * optional SVT colour reading, interpretation, then AddResultInfo, and, when asked, SaveResult and
 * a page. GetNewResults runs that path over a list without saving, collects each Result into
 * MultiResult and prompts between samples, then saves and shows every entry by index.
 * CurrentResult gathers per-scan data (timestamps, barcode, authorisation ID, SVT result, data
 * fields) that AddResultInfo later copies onto Result, so it must be filled before Result is
 * completed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using JalmeTix.Imaging.Analysis;
using JalmeTix.Imaging.PointModel;
using JalmeTix.Imaging.ImageBasics;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    /// <summary>
    /// Result Manager Plugin concrete implementation
    /// </summary>
    public class LateralFlowResultHandler : SOLTENORPluginViewModel, IResultHandler
    {
        /// <summary>
        /// Count of results in the current batch. The constructor sets 1, and GetNewResults sets it
        /// to the list size, then uses it to find the last sample and to bound the save loop.
        /// </summary>
        private int NumberOfTests;
        private bool isMultiTest;
        /// <summary>
        /// Resolved once in the constructor and used for the page type and the CSV settings; other
        /// methods resolve IResourceProxy again through Soltenor.ResolveFirst.
        /// </summary>
        private IResourceProxy _resourceProxy;
        /// <summary>
        /// Consulted only for the write-storage check that gates CSV export in SaveResult.
        /// </summary>
        private IPermissionsService _permissions;
        private ILoggerService logger;
        /// <summary>
        /// Backing field of Result. Writing it directly bypasses the private setter and raises no
        /// property change.
        /// </summary>
        public ApplicationResultModel _result;
        /// <summary>
        /// Backing field of CurrentResult. Writing it directly skips the change notification the
        /// property raises.
        /// </summary>
        public ApplicationResultModel _currentresult;
        #region IResultHandler Implementation

        /// <summary>
        /// Gets a value indicating whether Permit Read Result is enabled
        /// </summary>
        public bool PermitReadResult { get; set; }

        /// <summary>
        /// [ML] COLOUR COMPLIANCE TIME DALREBEX Classifiers
        /// ** ERROR PRONE **
        /// Don't use this as a member of IResultHandler
        ///  you'll have a bad time...
        /// </summary>
        public ForestClassifier Classifier { get; set; }

        /// <summary>
        /// [ML] COLOUR COMPLIANCE TIME DALREBEX Classifiers
        /// Models list, one for every classifier
        /// </summary>
        public List<ForestClassifier> ColourClassifiers { get; set; }

        /// <summary>
        /// [DALREBEX] Imaging point model format object
        /// </summary>
        public Model PointModel { get; set; }

        /// <summary>
        /// [DALREBEX] profile mode of the DALREBEX
        /// </summary>
        public EModeDALREBEX ModeDALREBEX { get; set; }

        /// <summary>
        /// [DALREBEX] size of DALREBEX
        /// </summary>
        public Size SizeDALREBEX { get; set; }

        /// <summary>
        /// [DALREBEX] Profile model
        /// </summary>
        public ProfileModel ProfileModel { get; set; }

        /// <summary>
        /// [DALREBEX] equivalent to ScheduledTestType. it gives us the parameters
        ///       to process the DALREBEX
        /// </summary>
        public ITestType TestType { get; set; }

        /// <summary>
        /// gets or sets the <see cref="InterpreterConfiguration" />  file details used by the interpreter
        /// </summary>
        public InterpreterConfiguration InterpreterConfiguration { get; set; }

        /// <summary>
        /// Gets or sets confirmation of whether a LFT Test has been scheduled
        /// </summary>
        public bool IsScheduled { get; set; }

        /// <summary>
        /// Gets or sets the location ID on the LFT Product Shipment 
        /// Testing Certificate (PSTDC)
        /// </summary>
        public int LocationID { get; set; }

        /// <summary>
        /// Gets or sets confirmation of whether a LFT Test is a reference test
        /// on the LFT Product Shipment Testing Certificate (PSTDC)
        /// </summary>
        public bool IsReference { get; set; }

        /// <summary>
        /// Gets or sets the titre on the LFT Product Shipment Testing
        /// Certificate (PSTDC)
        /// </summary>
        public double Titre { get; set; }

        /// <summary>
        /// Gets or sets the IFU classification of the LFT Product 
        /// Shipment Testing Certificate (PSTDC)
        /// </summary>
        public double IFU { get; set; }

        /// <summary>
        /// Gets or sets the batch ID on the LFT Product Shipment
        /// Testing Certificate (PSTDC)
        /// </summary>
        public string BatchID { get; set; }

        /// <summary>
        /// Gets of sets the current LFT test meta data
        /// </summary>
        public ApplicationResultModel CurrentResult { get { return _currentresult; } set { _currentresult = value; RaisePropertyChanged(() => CurrentResult); } }

        /// <summary>
        /// Initialises a new instance of the <see cref="LateralFlowResultHandler"/> class
        /// </summary>
        public LateralFlowResultHandler()
        {

            // Set through the property so a change notification is raised and GetNewResult and
            // AddResultInfo have a non-null model to fill from the start.
            CurrentResult = new ApplicationResultModel();
            _resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            _permissions = Soltenor.Resolve<IPermissionsService>();
            logger = Soltenor.Resolve<ILoggerService>();
            // One test by default until GetNewResults sets the batch size.
            NumberOfTests = 1;
            isMultiTest = false;


        }


        /// <summary>
        /// Displays result
        /// </summary>
        /// <param name="result"> test result model</param>
        public void DisplayResult(ApplicationResultModel result)
        {

            // Goes through the private setter, so bound views are notified before any page opens.
            Result = result;

            // The page type comes from the "LaterFlowPageType" resource, with "Standard" as the
            // fallback. Any other value is treated as the name of an IResultDetailPageStart
            // implementation.
            var pageType = _resourceProxy.GetResource<string>("LaterFlowPageType", "Standard");

            if (pageType.Equals("Standard"))
            {
                // PostResult = true is passed as the navigation parameter; GetNewResult's standard
                // path passes no parameters.
                ShowViewModel<LateralFlowResultHandlerViewModel>(new
                {
                    PostResult = true
                });
            }
            else
            {

                var myFactory = new GenericFactory();
                IResultDetailPageStart pageStart = myFactory.CreateByNameOrDefault<IResultDetailPageStart>(pageType);
                // The arguments differ between call sites: here true, false and 1; GetNewResult
                // passes false, false and 1; GetNewResults passes false, true and the sample
                // index.
                pageStart.OpenResultDetail(Result, true, false, 1);

            }
        }

        /// <summary>
        /// Gets the latest LFT result for the single enterprise app
        /// </summary>
        /// <returns>  Returns latest interpreted result</returns>
        public async Task<string> GetNewCameraCheck()
        {

            // get interpreter instance
            var myFactory = new GenericFactory();
            // A new interpreter is created by its full type name on every call.
            ILateralFlowInterpreter interpreter = myFactory.Create<ILateralFlowInterpreter>("SOLTENOR.Plugin.LateralFlowInterpreter.Interpreter");
            //Setting the test stopwatch
            CurrentResult.TimeStampInfo = new TimeStampInfo();
            // The stopwatch starts before the interpreter runs, so elapsed time covers the whole
            // interpretation. The fresh TimeStampInfo on the line above discards earlier timings.
            CurrentResult.TimeStampInfo.Stopwatch.Start();
            //Setting the test stopwatch

            ILateralFlowAnalysisAgent analysisAgent = myFactory.CreateByNameOrDefault<ILateralFlowAnalysisAgent>("DALREBEXAnalysisAgent");
            // PermitReadResult is true only while the interpreter call is awaited. The handler
            // itself is passed to the interpreter.
            PermitReadResult = true;
            Result = await interpreter.GetNewInterpretedResult(this, analysisAgent);
            PermitReadResult = false;

            // Finished and the reset of PermitReadResult run only after the interpreted result
            // returns. The method returns the classification of the first interpretation, so the
            // interpreter must return at least one.
            interpreter.Finished();
            //Stop the test stopwatch
            CurrentResult.TimeStampInfo.Stopwatch.Stop();
            // The DALREBEX story is cleared after each camera check, so its entries do not carry over
            // into the next reading.
            CurrentResult.TimeStampInfo.DALREBEXStory.Clear();
            //Stop the test stopwatch
            return Result.Interpretations[0].Classification;

        }

        #endregion IResultHandler Implementation

        /// <summary>
        /// Processes a batch in two phases. Each model is read through GetNewResult without saving,
        /// with prompts between samples. Only after the whole list is read are all results saved
        /// and shown. If any reading returns false the method returns at once, so nothing from the
        /// batch is saved.
        /// </summary>
        public async void GetNewResults(List<ApplicationResultModel> ResultList)
        {
            // The batch size drives both the last-sample check and the save loop. For example, a
            // list of 3 gives indices 0 to 2, and index 2 is treated as the last sample.
            NumberOfTests = ResultList.Count;
            isMultiTest = true;
            // MultiResult is replaced on every call, so the results of an earlier batch are
            // dropped.
            MultiResult = new List<ApplicationResultModel>();

            foreach (var resultModel in ResultList)
            {
                if (resultModel.BellelixResult != null)
                {
                    // Copied onto CurrentResult before reading. A model without a BellelixResult
                    // leaves the previous sample's BellelixResult in place.
                    CurrentResult.BellelixResult = resultModel.BellelixResult;
                }
                var Provider = Soltenor.Resolve<ILanguageProvider>();
                // The index is found with IndexOf rather than a loop counter. It picks the start
                // prompt, the next sample's name and the last-sample check.
                int i = ResultList.IndexOf(resultModel);

                // Only the first reading is preceded by a start prompt, formatted with
                // NumberOfTests and the first sample name.
                if (i == 0)
                {
                    var title = Provider.GetText("MULTIPLE_RESULTS_START_FIRST_RESULT_TITLE");
                    // The opening prompt names the first sample; without its BellelixResult the
                    // name is left blank.
                    var message = String.Format(Provider.GetText("MULTIPLE_RESULTS_START_FIRST_RESULT_MESSAGE"), NumberOfTests, resultModel.BellelixResult?.SampleName);
                    var confirm = Provider.GetText("MULTIPLE_RESULTS_START_FIRST_RESULT_CONFIRM");
                    // Awaited, so the reading does not begin until the user dismisses the alert.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                }

                // saveAndShow false stops GetNewResult from saving or opening a page. A false
                // return (barcode invalid, expired or missing) ends the whole batch with nothing
                // saved.
                if (!await GetNewResult(resultModel, false))
                {
                    return;
                }
                // Each reading is announced as displayed right after it completes, before it is
                // added to MultiResult.
                Soltenor.Resolve<INDXMessenger>().Publish<SOLTENORResultDisplayedMessage>(new SOLTENORResultDisplayedMessage(this));
                // Result is the model GetNewResult just filled. Entries are added in reading
                // order, so the save loop's index i lines up with the i-th reading.
                MultiResult.Add(Result);

                // Between-sample prompts apply to every sample but the last, and only when the
                // current sample has a BellelixResult. ResultList[i] is the same entry as
                // resultModel here.
                if (i < NumberOfTests - 1 && ResultList[i].BellelixResult != null)
                {

                    //Warn the user if the GV number is off the Analyzer Scale
                    var offScaleClassification = InterpreterConfiguration.Strips[0].Classifications[1];
                    // The second classification of the first strip in InterpreterConfiguration is
                    // taken as the off-scale result, and a match shows a warning instead of the
                    // normal next-sample prompt. InterpreterConfiguration must be set, and that
                    // strip needs at least two classifications.
                    if (Result.Interpretations[0].Classification == offScaleClassification)
                    {
                        var title = String.Format(Provider.GetText("MULTIPLE_RESULTS_GV_IS_OFF_SCALE_TITLE"), resultModel.BellelixResult.SampleName);
                        // The next sample's name uses ?., so a next model without a BellelixResult
                        // gives a null argument, which String.Format renders as empty text.
                        var message = String.Format(Provider.GetText("MULTIPLE_RESULTS_GV_IS_OFF_SCALE_NEXT_TEST_MESSAGE"), ResultList[i].BellelixResult.SampleName, ResultList[i + 1].BellelixResult?.SampleName);
                        var confirm = Provider.GetText("MULTIPLE_RESULTS_GV_IS_OFF_SCALE_CONFIRMATION");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                    }

                    //end of GV alert
                    else
                    {
                        // Normal prompt: the finished sample is named in the title and the next
                        // sample in the message.
                        var title = String.Format(Provider.GetText("MULTIPLE_RESULTS_START_NEXT_RESULT_TITLE"), resultModel.BellelixResult.SampleName);
                        var message = String.Format(Provider.GetText("MULTIPLE_RESULTS_START_NEXT_RESULT_MESSAGE"), ResultList[i + 1].BellelixResult?.SampleName);
                        var confirm = Provider.GetText("MULTIPLE_RESULTS_START_NEXT_RESULT_CONFIRM");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                    }

                }
                // The last sample gets only the off-scale warning and no next-sample prompt; a
                // normal last reading shows nothing here.
                if (ResultList[i].BellelixResult != null && i.Equals(NumberOfTests - 1))
                {
                    // Same off-scale test as above: the second classification of the first strip.
                    var offScaleClassification = InterpreterConfiguration.Strips[0].Classifications[1];
                    if (Result.Interpretations[0].Classification == offScaleClassification)
                    {
                        var title = String.Format(Provider.GetText("MULTIPLE_RESULTS_GV_IS_OFF_SCALE_TITLE"), resultModel.BellelixResult.SampleName);
                        var message = String.Format(Provider.GetText("MULTIPLE_RESULTS_GV_IS_OFF_SCALE_MESSAGE"), ResultList[i].BellelixResult.SampleName);
                        var confirm = Provider.GetText("MULTIPLE_RESULTS_GV_IS_OFF_SCALE_CONFIRMATION");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                    }


                }
            }
            // Second phase: saves each result and opens its page in index order. The loop bound
            // NumberOfTests equals MultiResult's count because the first phase returns early on
            // any failed reading.
            for (int i = 0; i < NumberOfTests; i++)
            {
                // isMultiResult true with index i makes SaveResult take MultiResult[i] instead of
                // Result.
                await SaveResult(true, i);
                // The page type is read again on each pass. Custom page starters get the result,
                // false, true and the index; the standard view model gets MultiResult = true and
                // ResultNumber = i.
                var pageType = _resourceProxy.GetResource<string>("LaterFlowPageType", "Standard");
                if (!pageType.Equals("Standard"))
                {

                    var myFactory = new GenericFactory();
                    IResultDetailPageStart pageStart = myFactory.CreateByNameOrDefault<IResultDetailPageStart>(pageType);
                    pageStart.OpenResultDetail(MultiResult[i], false, true, i);

                }
                else
                {
                    ShowViewModel<LateralFlowResultHandlerViewModel>(new
                    {
                        MultiResult = true,
                        ResultNumber = i
                    });
                }
            }
        }

        /// <summary>
        /// Picks the model to save and stores each non-null complex member as a JSON string on its
        /// matching Json property. It then saves the model through the result repository and, when
        /// enabled, writes it to CSV. For example, (true, 2) saves MultiResult[2], (true, -1) saves
        /// Result, and (false, 5) also saves Result.
        /// </summary>
        public async Task SaveResult(bool isMultiResult, int resNumber)
        {
            //Prepare the Result to be saved
            ApplicationResultModel TempResult;
            if (isMultiResult && resNumber != -1)
            {
                TempResult = MultiResult[resNumber];
            }
            else {
                TempResult = Result;
            }

            //Serialization  
            if (TempResult.TestStrips != null)
            {
                // Each block writes only when its source is set, so a null member keeps whatever
                // Json string the model already had.
                var TestStrips = JsonConvert.SerializeObject(TempResult.TestStrips);
                TempResult.TestStripsJson = TestStrips;
            }

            if (TempResult.Barcode != null)
            {
                var BarcodeJson = JsonConvert.SerializeObject(TempResult.Barcode);
                TempResult.BarcodeJson = BarcodeJson;
            }

            if (TempResult.TimeStampInfo != null)
            {
                var TimeStampInfoJson = JsonConvert.SerializeObject(TempResult.TimeStampInfo);
                TempResult.TimeStampInfoJson = TimeStampInfoJson;
            }

            if (TempResult.BellelixResult != null)
            {
                var BellelixResultJson = JsonConvert.SerializeObject(TempResult.BellelixResult);
                TempResult.BellelixResultJson = BellelixResultJson;
            }

            if (TempResult.CollectionData != null)
            {
                var CollectionDataJson = JsonConvert.SerializeObject(TempResult.CollectionData);
                TempResult.CollectionDataJson = CollectionDataJson;
            }

            if (TempResult.SVTResult != null)
            {
                var SVTResultJson = JsonConvert.SerializeObject(TempResult.SVTResult);
                TempResult.SVTResultJson = SVTResultJson;
            }

            if (TempResult.ResultData != null)
            {
                var DataJson = JsonConvert.SerializeObject(TempResult.ResultData);
                TempResult.ResultDataJson = DataJson;
            }

            if (TempResult.QuestionnaireData != null)
            {
                var QuestDataJson = JsonConvert.SerializeObject(TempResult.QuestionnaireData);
                // This is the last of the JSON fields. The repository save that follows stores the
                // model with all of them already filled.
                TempResult.QuestionnaireDataJson = QuestDataJson;
            }


            //Saving the result to the database
            await Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>().SaveAsync(TempResult);

            //Writing to a file if needed

            if (_resourceProxy.GetResource<bool>("SaveResultsToCSVFile", false))
            {
                // CSV is written only when SaveResultsToCSVFile is true, the user type is
                // ENTERPRISE and write-storage permission is granted. Otherwise nothing is written
                // and nothing is logged.
                if (Soltenor.ResolveFirst<IUserTypeManager>().UserType.Equals(UserType.ENTERPRISE) && _permissions.HasWriteStoragePermission)
                {
                    // With CSVManagerUseIncludedDTOConverter true, the model itself goes to the
                    // CSV manager; otherwise it is first converted to a DTO.
                    if (_resourceProxy.GetResource<bool>("CSVManagerUseIncludedDTOConverter", false))
                    {
                        Soltenor.ResolveFirst<IResultToCSVManager>().ResultToCSVFile(TempResult);
                    }
                    else
                    {
                        // Exactly one registered ILateralFlowTestDTOPackage is used as it is.
                        // Zero, or more than one, falls back to LateralFlowTestResultDTOConverter
                        // after a logged warning.
                        var converters = Soltenor.ResolveAll<ILateralFlowTestDTOPackage>().ToList();

                        if (converters.Count == 1)
                        {
                            var dtoResult = converters.First().Converter.ToDTO(TempResult);
                            Soltenor.ResolveFirst<IResultToCSVManager>().ResultToCSVFile(dtoResult);
                        }
                        else
                        {


                            if (converters.Count > 1)
                            {
                                logger.Print("==========CSV-WARNING===========");
                                logger.Print("| Multiple DTO conveters found |");
                                logger.Print("| Using default conveter       |");
                                logger.Print("==========CSV-WARNING===========");
                            }
                            else if (converters.Count == 0)
                            {
                                logger.Print("=======CSV-WARNING========");
                                logger.Print("| No DTO conveter found  |");
                                logger.Print("| Using default conveter |");
                                logger.Print("=======CSV-WARNING========");

                            }

                            // The default converter is constructed directly, so the fallback does
                            // not depend on any registration.
                            var resultsDto = new LateralFlowTestResultDTOConverter().ToDTO(TempResult);
                            Soltenor.ResolveFirst<IResultToCSVManager>().ResultToCSVFile(resultsDto);

                        }

                    }

                }
            }
        }

        /// <summary>
        /// Run interpreter to find result
        /// </summary>
        /// <param name="resultModel">Result of the application</param>
        /// <returns>bool if new result found</returns>
        public async Task<bool> GetNewResult(ApplicationResultModel resultModel)
        {
            // Single-reading entry point: the result is always saved and shown.
            return await GetNewResult(resultModel, true);

        }

        /// <summary>
        /// Reads one result for resultModel and returns false only when a barcode check stops the
        /// flow, after re-enabling the scan button; every other path returns true. TestType must be
        /// set before calling, because its TestName, TestColourClassifierFile and file versions are
        /// read here and in AddResultInfo.
        /// </summary>
        public async Task<bool> GetNewResult(ApplicationResultModel resultModel, bool saveAndShow)
        {
            logger.Log(LogLevel.Info, "LateralFlowResultHandler: Scan Started");

            #region Choreography Start

            // Both flags default to false when the resource is not set.
            bool isWooEnabled = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ImageCaptureWooTimerEnabled", false);
            bool isGenericChoreographyEnabled = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("GenericChoreographyEnabled", false);
            // The window key is written only when the Woo timer is on and generic choreography is
            // off.
            if (isWooEnabled && !isGenericChoreographyEnabled)
            {
                // The default length is 120 seconds. For example, a scan at 10:00:00 UTC stores an
                // end time of 10:02:00 UTC.
                var span = Soltenor.ResolveFirst<IResourceProxy>().GetResource<TimeSpan>("ImageCaptureWooTimerLength", TimeSpan.FromSeconds(120));
                var woo = DateTime.UtcNow.Add(span);
                var key = "SCAN_WINDOW_OF_OPPORTUNITY_TIMER_END";
                // Stored in the "R" (RFC 1123) format with the invariant culture, so the text does
                // not depend on the device locale.
                Soltenor.ResolveFirst<IKeyStore>().SetKey(key, woo.ToString("R", CultureInfo.InvariantCulture));
            }

            #endregion Choreography End

            //Getting InterpretResult from current Scan

            // Give UUID
            resultModel.UUID = Guid.NewGuid().ToString();

            // Identification ID based on device or logged in user
            IAuthentication authentication = Soltenor.ResolveFirst<IAuthentication>();
            // Authentication methods other than the two handled below leave the ID empty.
            string userID = "";

            switch (authentication.AuthMethod)
            {
                case AuthenticationMethod.DEVICE_ID:
                    userID = Soltenor.ResolveFirst<IDeviceInformation>().DeviceID;
                    break;

                case AuthenticationMethod.USERNAME_PASSWORD:
                    userID = authentication.CurrentSession.Username;
                    break;
            }

            // Kept on CurrentResult so that AddResultInfo can copy it onto Result.
            CurrentResult.AuthorisationID = userID;

            // No default is given here; the barcode flow runs only when BarcodeResultFlow is true.
            if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("BarcodeResultFlow"))
            {
                var prov = Soltenor.Resolve<ILanguageProvider>();
                var topText = prov.GetText("RESULT_FLOW_BARCODE_TOP_TEXT");
                var bottomText = prov.GetText("RESULT_FLOW_BARCODE_BOTTOM_TEXT");

                var _barcodeReader = Soltenor.ResolveFirst<IBarcodeReader>();
                // The reader shows the two localized texts. The validity checks that follow query
                // the reader rather than the returned list.
                List<string> barcode = await _barcodeReader.ReadBarcode(topText, bottomText);

                // 1. Barcode error checking
                if (!_barcodeReader.IsBarcodeValid())
                {
                    var title = prov.GetText("DASHBOARD_INVALID_BARCODE_ALERT_TITLE");
                    var message = prov.GetText("DASHBOARD_INVALID_BARCODE_ALERT_MESSAGE");
                    var confirm = prov.GetText("DASHBOARD_INVALID_BARCODE_ALERT_CONFIRM");

                    // Each failing check shows an alert without awaiting it, re-enables the scan
                    // button through the messenger and returns false.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                    Soltenor.Resolve<INDXMessenger>().Publish<SOLTENORIsScanButtonEnabledMessage>(new SOLTENORIsScanButtonEnabledMessage(this, true));
                    return false;
                }

                if (!_barcodeReader.IsBarcodeDateValid())
                {
                    var title = prov.GetText("DASHBOARD_EXPIRED_BARCODE_ALERT_TITLE");
                    var message = prov.GetText("DASHBOARD_EXPIRED_BARCODE_ALERT_MESSAGE");
                    var confirm = prov.GetText("DASHBOARD_EXPIRED_BARCODE_ALERT_CONFIRM");

                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                    Soltenor.Resolve<INDXMessenger>().Publish<SOLTENORIsScanButtonEnabledMessage>(new SOLTENORIsScanButtonEnabledMessage(this, true));
                    return false;
                }

                // A null list, meaning the read was abandoned, is checked last, after both
                // validity checks.
                if (barcode == null)
                {
                    var title = prov.GetText("DASHBOARD_ABORT_BARCODE_ALERT_TITLE");
                    var message = prov.GetText("DASHBOARD_ABORT_BARCODE_ALERT_MESSAGE");
                    var confirm = prov.GetText("DASHBOARD_ABORT_BARCODE_ALERT_CONFIRM");

                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, confirm);
                    Soltenor.Resolve<INDXMessenger>().Publish<SOLTENORIsScanButtonEnabledMessage>(new SOLTENORIsScanButtonEnabledMessage(this, true));
                    return false;
                }

                // Stored on CurrentResult. AddResultInfo copies it onto Result only while
                // BarcodeResultFlow is on.
                CurrentResult.Barcode = barcode;
            }

            //Assigning values to the interpreted result

            //Getting Reader Type
            var readerName = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("ReaderName");
            //Setting the test stopwatch
            CurrentResult.TimeStampInfo = new TimeStampInfo();

            //Copying all the values from the InterpretedResult in CurrentResult
            CurrentResult.UniqueId = resultModel.UniqueId;
            // The caller's identifying fields are copied onto CurrentResult; AddResultInfo later
            // reads Operator, StringLocation, the dashboard image and the SVT result from
            // CurrentResult.
            CurrentResult.Operator = resultModel.Operator;
            CurrentResult.StringLocation = resultModel.StringLocation;
            // ReaderType comes from TestType, not from the ReaderName resource read above.
            CurrentResult.ReaderType = TestType.TestName;
            // The stopwatch starts here, before the SVT reading and interpretation, so
            // TransitionToResultTimeStamp in AddResultInfo covers both.
            CurrentResult.TimeStampInfo.Stopwatch.Start();
            CurrentResult.Base64DashboardImage = resultModel.Base64DashboardImage;
            // Copied unconditionally; an SVT reading below may replace it.
            CurrentResult.SVTResult = resultModel.SVTResult;
            CurrentResult.UUID = resultModel.UUID;
            // A null BellelixResult leaves any earlier one on CurrentResult; in a batch,
            // GetNewResults may already have set it.
            if (resultModel.BellelixResult != null)
            {
                CurrentResult.BellelixResult = resultModel.BellelixResult;
            }

            var doSVTReading = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("SVTReaderInFlow");
            // Without a colour classifier file for the test type, SVT reading is off whatever the
            // resource says.
            if (TestType.TestColourClassifierFile == null)
                doSVTReading = false;

            #region Perform SVT Colour Reading
            if (doSVTReading)
            {

                var factory = Soltenor.Resolve<IPluginFactoryGeneric>();
                // A second result handler is created by type name and is given this handler's
                // current Result, which at this point still holds the previous reading.
                var svtResHandler = factory.Create<IResultHandler>("SOLTENOR.Plugin.ColourResultHandler.ColourResultHandler");
                bool isAnalyzed = await svtResHandler.GetNewResult(Result);

                if (isAnalyzed)
                {


                    // Only the SVTResult of the colour handler's result is kept on CurrentResult.
                    ApplicationResultModel svtResult = svtResHandler.Result;
                    CurrentResult.SVTResult = svtResult.SVTResult;


                    // Any failure while building or showing the summary is logged and swallowed,
                    // so the lateral-flow reading continues.
                    try
                    {
                        Soltenor.Resolve<INDXMessenger>().Publish<SOLTENORResultDisplayedMessage>(new SOLTENORResultDisplayedMessage(this));
                        ILanguageProvider Provider = Soltenor.Resolve<ILanguageProvider>();
                        var title = Provider.GetText("SVT_COMPLETE_ALERT_TITLE");
                        var messageHeader = Provider.GetText("SVT_COMPLETE_ALERT_MESSAGE");
                        var messageArgument = new StringBuilder();
                        // Builds one localized line per SVT result, using each classification as a
                        // text key, then appends the header line with the final classification.
                        // For example, two results give two lines followed by the header line.
                        for (int i = 0; i < CurrentResult.SVTResult.Results.Count; i++)
                        {
                            var messageItem = Provider.GetText("SVT_COMPLETE_ALERT_MESSAGE_SINGLE");
                            messageArgument.Append(String.Format(messageItem, CurrentResult.SVTResult.Results[i].Name, Provider.GetText(CurrentResult.SVTResult.Results[i].Classification)) + "\n");
                        }

                        messageArgument.Append(String.Format(messageHeader, Provider.GetText(CurrentResult.SVTResult.FinalClassification)));
                        var confirm = Provider.GetText("SVT_COMPLETE_ALERT_CONFIRM");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, messageArgument.ToString(), confirm);
                        // A short pause after the alert closes, before the interpreter is created.
                        await Task.Delay(20);
                    }
                    catch (Exception e)
                    {
                        Soltenor.Resolve<ILoggerService>().Print(e.ToString());

                    }



                }
            }

            #endregion Perform SVT Colour Reading

            // get interpreter instance
            var myFactory = new GenericFactory();
            ILateralFlowInterpreter interpreter = myFactory.Create<ILateralFlowInterpreter>("SOLTENOR.Plugin.LateralFlowInterpreter.Interpreter");
            logger.Log(LogLevel.Info, "LateralFlowResultHandler: Interpreter Resolved");

            // The agent is chosen by name or the default, the same pairing as in
            // GetNewCameraCheck.
            ILateralFlowAnalysisAgent analysisAgent = myFactory.CreateByNameOrDefault<ILateralFlowAnalysisAgent>("DALREBEXAnalysisAgent");
            logger.Log(LogLevel.Info, "LateralFlowResultHandler: Analysis Agent Resolved");

            // Same guard as GetNewCameraCheck: reading is permitted only around the interpreter
            // call.
            PermitReadResult = true;
            Result = await interpreter.GetNewInterpretedResult(this, analysisAgent);
            PermitReadResult = false;
            interpreter.Finished();

            // Result now holds the interpreted model, and AddResultInfo merges resultModel and
            // CurrentResult into it.
            await AddResultInfo(resultModel);

            if (saveAndShow)
            {
                // (false, -1) saves Result rather than an entry of MultiResult.
                await SaveResult(false, -1);


                var pageType = _resourceProxy.GetResource<string>("LaterFlowPageType", "Standard");

                if (!pageType.Equals("Standard"))
                {

                    IResultDetailPageStart pageStart = myFactory.CreateByNameOrDefault<IResultDetailPageStart>(pageType);
                    // Arguments false, false and 1 mark a single reading opened after saving.
                    pageStart.OpenResultDetail(Result, false, false, 1);

                }
                else
                {
                    // The standard view opens with no navigation parameters.
                    ShowViewModel<LateralFlowResultHandlerViewModel>();
                }
            }
            logger.Log(LogLevel.Info, "LateralFlowResultHandler: Scan Finished");


            // Reached after any path past the barcode checks, even when the SVT reading was
            // skipped or failed.
            return true;
        }

        /// <summary>
        /// Added a ResultModel to the current result
        /// </summary>
        /// <param name="model">result model</param>
        public void GetNewManualResult(ApplicationResultModel model)
        {
            // Fills CurrentResult from a manually entered model without running the interpreter.
            CurrentResult.UniqueId = model.UniqueId;
            CurrentResult.Operator = model.Operator;
            CurrentResult.ReaderType = model.ReaderType;

            // The water values are set on CurrentResult only here.
            CurrentResult.ColdWaterValue = model.ColdWaterValue;
            CurrentResult.HotWaterValue = model.HotWaterValue;

            // AddResultInfo writes into Result and reads CurrentResult.TimeStampInfo. So Result
            // must already hold a model, and the timing data must include a GREEN DALREBEX entry
            // and at least one iteration time.
            AddResultInfo(model);
        }

        /// <summary>
        /// AddOrUpdateDataField
        /// </summary>
        /// <param name="key"> argument string </param>
        /// <param name="val"> data string </param>
        public void AddResultDataField(string key, string val)
        {
            // A null dictionary is created on first use.
            Dictionary<string, string> resultData = CurrentResult.ResultData ?? new Dictionary<string, string>();

            // An existing key has its value replaced. For example, adding ("a", "1") and then
            // ("a", "2") leaves a single entry "a" = "2".
            if (!resultData.ContainsKey(key))
            {
                resultData.Add(key, val);
            }
            else
            {
                resultData.Remove(key);
                resultData.Add(key, val);
            }

            // The assignment back is needed when the dictionary was newly created above.
            CurrentResult.ResultData = resultData;
        }

        /// <summary>
        /// adds necassery varibles to the result model 
        /// </summary>
        /// <param name="resultModel">result model</param>
        /// <returns>completed Task</returns>
        public async Task AddResultInfo(ApplicationResultModel resultModel)
        {
            // Every stored property the model has set (its own and the ones it inherits) is copied
            // onto Result by reflection; unset values (null or the type's default) leave Result's
            // values in place. Result must already be set, which GetNewResult does just before
            // calling this.
            var properties = resultModel.GetType().GetProperties().Where(p => p.CanWrite && p.GetCustomAttribute<SQLite.IgnoreAttribute>() == null).ToList();
            if (properties != null && properties.Count > 0)
            {
                foreach (var prop in properties)
                {
                    var val = prop.GetValue(resultModel);
                    // A value-type default is found by creating a default instance. For example,
                    // an int of 0 or a false bool is skipped, while 5 or true is copied.
                    if (val != null && !(prop.PropertyType.IsValueType && val.Equals(Activator.CreateInstance(prop.PropertyType))))
                    {
                        prop.SetValue(Result, val);
                    }
                }
            }

            //Directly assign some values

            Result.Id = resultModel.Id;

            // The explicit assignments from here on run after the reflection copy and override it.
            // The Id set just above is copied even when it is zero. The app version joins
            // VersionId and BuildId with a dot; for example, 2.3 and 41 give 2.3.41.
            IBuildInformation BuildInformation = Soltenor.ResolveFirst<IBuildInformation>();
            var appVersion = BuildInformation.VersionId + "." + BuildInformation.BuildId;
            Result.AppVersion = appVersion;
            Result.SOLTENORImagingVersion = BuildInformation.SOLTENORImagingVersion;

            IDeviceInformation DeviceInformation = Soltenor.ResolveFirst<IDeviceInformation>();
            Result.DeviceMake = DeviceInformation.DeviceMake;
            Result.DeviceModel = DeviceInformation.DeviceModel;
            Result.DeviceOS = DeviceInformation.DeviceOS;

            // Every merged result is marked pending.
            Result.IsPending = true;

            Result.UniqueId = resultModel.UniqueId;
            Result.Operator = resultModel.Operator;
            Result.Barcode = resultModel.Barcode;
            // The authorisation ID, the dashboard image and the SVT result come from
            // CurrentResult, filled by GetNewResult, rather than from the caller's model.
            Result.AuthorisationID = CurrentResult.AuthorisationID;
            // Serialized even when Barcode is null, in which case Json.NET produces the text null.
            Result.BarcodeJson = JsonConvert.SerializeObject(resultModel.Barcode);
            Result.Base64DashboardImage = CurrentResult.Base64DashboardImage;
            Result.BatchID = resultModel.BatchID;
            Result.SVTResult = CurrentResult.SVTResult;
            Result.Email = resultModel.Email;

            //recive configuration & serialize

            Result.ReaderConfigurations = new ReaderConfigurationVersions(TestType.MultiTestFileVersion, TestType.TestDALREBEXModelFileVersion, TestType.TestDALREBEXClassifierFileVersion, TestType.TestInterpretationConfigurationFileVersion);
            // The configuration file versions from TestType are stored both as an object and as
            // JSON.
            Result.ReaderConfigurationsJson = JsonConvert.SerializeObject(Result.ReaderConfigurations);

            //Add DATA Bundle for Currently executing Interpreter
            Result.ResultData = resultModel.ResultData;
            // When the caller supplied ResultData, Result now shares that dictionary, so the merge
            // below also changes resultModel.ResultData.
            if (Result.ResultData == null)
            {
                Result.ResultData = new Dictionary<string, string>();
            }

            if (resultModel.QuestionnaireData != null)
            {
                Result.QuestionnaireData = resultModel.QuestionnaireData;
            }

            //Update Data Dictionary with values from the Current Result's Data Dictionary
            if (CurrentResult.ResultData == null)
            {
                CurrentResult.ResultData = new Dictionary<string, string>();
            }

            // CurrentResult entries win on key clashes. For example, caller data {a:1, b:2} and
            // CurrentResult data {b:9} give {a:1, b:9}.
            foreach (string key in CurrentResult.ResultData.Keys)
            {
                if (Result.ResultData.ContainsKey(key))
                {
                    Result.ResultData.Remove(key);
                }
                Result.ResultData.Add(key, CurrentResult.ResultData[key]);
            }

            //Bellelix Result
            if (resultModel.BellelixResult != null)
            {
                Result.BellelixResult = resultModel.BellelixResult;
                // This handler's IFU overwrites the value on the caller's BellelixResult object,
                // which Result now shares.
                Result.BellelixResult.IFU = this.IFU;
            }

            // In the barcode flow, the barcode read in GetNewResult replaces the caller's barcode
            // set above.
            if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("BarcodeResultFlow"))
            {
                Result.Barcode = CurrentResult.Barcode;
                Result.BarcodeJson = JsonConvert.SerializeObject(CurrentResult.Barcode);
            }

            //Geolocation
            IGeolocation _geolocationManager;
            // Geolocation is optional. With no registered provider or a null reading, the
            // coordinates keep their existing values.
            if (Soltenor.TryResolveFirst<IGeolocation>(out _geolocationManager))
            {
                var geolocationInfo = await _geolocationManager.GetGeolocationAsync();
                if (geolocationInfo != null)
                {
                    Result.GeolocationLongitude = geolocationInfo.Longitude;
                    Result.GeolocationLatitude = geolocationInfo.Latitude;
                }
            }

            var readerName = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("ReaderName");
            // Operator and StringLocation are set again from CurrentResult, and BatchID again from
            // the caller's model.
            Result.ReaderType = TestType.TestName;
            // From here Result and CurrentResult share one TimeStampInfo object, so the timestamp
            // fields set below appear on both.
            Result.TimeStampInfo = CurrentResult.TimeStampInfo;
            Result.Operator = CurrentResult.Operator;
            Result.StringLocation = CurrentResult.StringLocation;
            Result.BatchID = resultModel.BatchID;
            Result.BatchName = resultModel.BatchName;

            //SONAR START

            /// Sending the values to the interpreted result
            //Setting the test stopwatch
            var dalrebex = CurrentResult.TimeStampInfo.DALREBEXStory.ToList();
            // The DALREBEX story must hold at least one GREEN entry by this point, because First()
            // throws on an empty match. Only the first GREEN timestamp is kept.
            Result.TimeStampInfo.FirstOccuranceOfGreenTimeStamp = dalrebex.Where(p => p.Key == EResultDALREBEX.GREEN).First().Value.ToString();
            // YELLOW is optional; with no YELLOW entry the field is set to null.
            if (dalrebex.Where(p => p.Key == EResultDALREBEX.YELLOW).Count() > 0)
            {
                Result.TimeStampInfo.FirstOccuranceOfYellowTimeStamp = dalrebex.Where(p => p.Key == EResultDALREBEX.YELLOW).First().Value.ToString();
            }
            else
            {
                Result.TimeStampInfo.FirstOccuranceOfYellowTimeStamp = null;
            }

            // The average iteration time is rounded to three decimals. For example, 0.12345 and
            // 0.2 average 0.161725 and are stored as 0.162. Average throws on an empty list, so at
            // least one iteration time must have been recorded.
            Result.TimeStampInfo.AverageIterationTime = Math.Round(CurrentResult.TimeStampInfo.IterationTimes.Average(), 3).ToString();
            // Elapsed is read while the stopwatch is still running; it is stopped only afterwards.
            Result.TimeStampInfo.TransitionToResultTimeStamp = CurrentResult.TimeStampInfo.Stopwatch.Elapsed.ToString();

            //End of test timestamps
            CurrentResult.TimeStampInfo.Stopwatch.Stop();
            //SONAR END

            //Remove the Scheduled Test record if the result is processed successfully
            if (IsScheduled)
            {
                //Clear the record of the previously scheduled test
                await Soltenor.ResolveFirst<IScheduledTests>().DeleteCompletedTest(ScheduledTestType.EPIC_LATERAL_FLOW, LocationID);
            }
        }

        /// <summary>
        /// Abort Current Operation
        /// </summary>
        public void Abort()
        {
            // Creates a new interpreter by type name and calls Abort on that instance.
            var myFactory = new GenericFactory();
            ILateralFlowInterpreter interpreter = myFactory.Create<ILateralFlowInterpreter>("SOLTENOR.Plugin.LateralFlowInterpreter.Interpreter");
            // Reading is disallowed before the interpreter is told to abort.
            PermitReadResult = false;
            interpreter.Abort();

            logger.Log(LogLevel.Info, "LateralFlowResultHandler: Scan Aborted");
        }

        #region ViewModel Members

        /// <summary>
        /// Gets or sets the model with the result of the test reading
        /// </summary>
        public ApplicationResultModel Result
        {
            get
            {
                return _result;
            }

            // Only this class can replace Result, and every replacement notifies bound views.
            private set
            {
                _result = value;
                this.RaisePropertyChanged(() => Result);
            }
        }

        /// <summary>
        /// Filled by GetNewResults in reading order and indexed by SaveResult and the multi-result
        /// pages; null until the first batch runs.
        /// </summary>
        public List<ApplicationResultModel> MultiResult { get; set; }

        #endregion //ViewModel Members

    }
}
