/*
 * Drives the page shown after a scan finishes: it uploads the scan result to get a data URL, polls
 * that URL for the analysed answers, and then either hands the result back to a wrapping
 * third-party session or opens the result summary. OpenResultDetail stores the result model in
 * static fields and navigates to this view model. The view model's summary command then runs
 * GetEndPoint, GetDownloadModel and NextStep in that order. The endpoint and the downloaded
 * answers are cached as JSON inside the model's ResultData and saved through the result
 * repository, so a later run can reuse them instead of uploading or downloading again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.Plugin.ResultDetail.NorroLix;
using Xamarin.Forms;

[assembly:MvxNavigation(typeof (ScanCompletionViewModel), @"SOLTENOR.Plugin.ResultDetail.NorroLix.Views.Xamarin.ScanCompletionPage")]
[assembly:Dependency(typeof (ScanCompletionViewModel))]
namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class ScanCompletionViewModel : MvxViewModel, IResultDetailPageStart
    {
        private ILanguageProvider langProvider;

        /// <summary>
        /// In-memory copy of the endpoint response; GetEndPoint fills it from the ResultData cache
        /// or from a fresh upload, and the success path reads the data URL from it.
        /// </summary>
        private APIEndpoint apiEndpoint;

        /// <summary>
        /// Static, so the page instance MvvmCross creates after OpenResultDetail sees the same
        /// model; every later step reads and updates it.
        /// </summary>
        private static ApplicationResultModel ResultModel;

        public Command SummaryCommand { get; set; }

        /// <summary>
        /// Set by OpenResultDetail and passed on to the summary page on success.
        /// </summary>
        private static bool PostResult { get; set; }

        public ScanCompletionViewModel()
        {
            langProvider = Soltenor.Resolve<ILanguageProvider>();
            SummaryCommand = new Command(SummaryCommandAction);
            apiEndpoint = new APIEndpoint();
        }

        public string PageHeader =>
            langProvider.GetText("RESULT_DETAIL_PAGE_HEADER");

        public string PageMainText =>
            langProvider.GetText("RESULT_DETAIL_PAGE_CONTENT");

        public string PageMainText2 =>
            langProvider.GetText("RESULT_DETAIL_PAGE_CONTENT2");

        public string ResultsButtonText =>
            langProvider.GetText("RESULT_DETAIL_READ_RESULTS_BUTTON");

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// Runs the whole completion flow for the summary button; being async void, the
        /// re-invocations from the retry dialogs start a new run without being awaited.
        /// </summary>
        private async void SummaryCommandAction(object obj)
        {
            if (ResultModel != null)
            {
                // The questionnaire parameters are rebuilt from the first strip before any upload,
                // so the upload in DownloadEndpoint carries them; T-line index 2 maps to il-1a, 1
                // to il-1ra and 0 to il-8.
                ResultModel.QuestionnaireData.parameters = new Dictionary<string, string>();
                ResultModel.QuestionnaireData.parameters.Add("il-1a", ResultModel.TestStrips[0].TLines[2].TCRatio.ToString());
                ResultModel.QuestionnaireData.parameters.Add("il-1ra", ResultModel.TestStrips[0].TLines[1].TCRatio.ToString());
                ResultModel.QuestionnaireData.parameters.Add("il-8", ResultModel.TestStrips[0].TLines[0].TCRatio.ToString());
                ResultModel.QuestionnaireData.parameters.Add("control", ResultModel.TestStrips[0].CLine.CScore.ToString());

                var serialized = JsonConvert.SerializeObject(ResultModel.QuestionnaireData);
                ResultModel.QuestionnaireDataJson = serialized;
            }

            IsLoading = true;
            bool apiEndpointError = false;
            string dataAccessEndpoint = await GetEndPoint();

            // A null URL means neither the cache nor the upload produced one; every loop pass then
            // counts as an error and the loop stops at once.
            if (dataAccessEndpoint == null)
            {
              apiEndpointError = true;
            }

            DownloadModel answerModel = null;
            bool error = false;
            bool processing = false;
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // The delay doubles after each processing answer: with the defaults of 500 ms and 5
            // attempts the waits are 500, 1000, 2000, 4000 and 8000 ms, 15.5 s in all, including a
            // wait after the last attempt.
            int retry_delay_ms = resourceProxy.GetResource<int>("ScanCompletionRetryDelay", 500);
            int retrys = resourceProxy.GetResource<int>("ScanCompletionRetryAmount", 5);
            for (int i = 0; i < retrys; i++)
            {
                if (!apiEndpointError)
                {
                    var model = await GetDownloadModel(dataAccessEndpoint);
                    answerModel = model;
                    if (model == null)
                    {
                        error = true;
                    }
                    else
                    {
                        // A status other than these three leaves both flags as they were; on the
                        // first pass that is false and false, which ends the loop as a success.
                        switch (model.status)
                        {
                            case "ready":
                                error = false;
                                processing = false;
                                break;
                            case "processing":
                                processing = true;
                                error = false;
                                break;
                            case "error":
                                error = true;
                                processing = false;
                                break;
                        }
                    }
                }
                else
                {
                    error = true;
                }

                // A null model, an error status or a missing endpoint stops polling immediately.
                if (error)
                {
                    break;
                }

                if (processing)
                {
                    await Task.Delay(retry_delay_ms);
                    retry_delay_ms *= 2;
                }
                else if (!error && !processing)
                {
                    break;
                }
            }

            // Still processing after all attempts: the user may confirm to start a fresh run,
            // which finds the cached answers still marked processing and so fetches them again.
            if (processing)
            {
                var title = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_PROCESSING_TITLE");
                var message = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_PROCESSING_MESSAGE");
                var confirm = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_PROCESSING_CONFIRM");
                var cancel = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_PROCESSING_CANCEL");
                //retry
                var response = await Application.Current.MainPage.DisplayAlert(title, message, confirm, cancel);
                if (response == true)
                {
                    SummaryCommandAction(null);
                    IsLoading = false;
                    return;
                }
            }
            else if (error)
            {
                // The error dialog is queued on the main thread and not awaited, so IsLoading is
                // cleared below before the user answers.
                Device.BeginInvokeOnMainThread(async () => {
                    var title = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_ERROR_TITLE");
                    var message = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_ERROR_MESSAGE");
                    var confirm = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_ERROR_CONFIRM");
                    var cancel = langProvider.GetText("SCAN_COMPLETION_PAGE_DOWNLOAD_ERROR_CANCEL");
                    //retry
                    var response = await Application.Current.MainPage.DisplayAlert(title, message, confirm, cancel);
                    if (response == true)
                    {
                        SummaryCommandAction(null);
                        IsLoading = false;
                        return;
                    }
                });
            }
            else
            {
                // Success, including an unrecognised status: the answers, the post flag and the
                // endpoint's data URL go to NextStep.
                await NextStep(answerModel, PostResult, apiEndpoint?.Results[0]?.Links?.NorrolixDataUrl);
            }


            IsLoading = false;
        }

        /// <summary>
        /// Saves the model, then ends the flow either by returning to the third party or by opening
        /// the summary page.
        /// </summary>
        private async Task NextStep(DownloadModel model, bool postResult, string link = "")
        {
            var repo = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
            await repo.UpdateAsync(ResultModel);
            var wrapperHelper = Soltenor.Resolve<IThirdPartyWrapperHelperService>();
            if (wrapperHelper.IsWrapperSession)
            {
                var data = new Dictionary<string, string>();
                // The result ID is the second-to-last path segment: a link ending in /123/data
                // gives 123, and one ending in /123/ also gives 123 because the trailing slash
                // leaves an empty last segment.
                var split = link.Split('/');
                var resultId = split[split.Length - 2];
                data.Add("ResultID", resultId);
                data.Add("ResultLink", link);
                // In a wrapper session control goes back to the host app with the ID and link, and
                // no summary page is shown.
                wrapperHelper.ReturnToThirdParty(AuthenticationStatus.Authenticated, data);
                return;
            }
            var viewModel = new ResultSummaryViewModel();
            viewModel.ShowPage(model, postResult);
        }

        /// <summary>
        /// Resolves the data URL in three tiers: the in-memory endpoint, then the copy saved under
        /// NorroLixDataEndPoint in ResultData, then a fresh upload. Returns null when none of them
        /// yields a URL.
        /// </summary>
        private async Task<string> GetEndPoint(bool postResult = false)
        {
            if (apiEndpoint?.Results?[0]?.Links?.NorrolixDataUrl != null)
            {
                return apiEndpoint?.Results?[0]?.Links?.NorrolixDataUrl;
            }

            if (ResultModel.ResultData.ContainsKey("NorroLixDataEndPoint"))
            {
                try
                {
                    // An unreadable saved copy is ignored and the method falls through to a new
                    // upload.
                    var savedEndpoint = JsonConvert.DeserializeObject<APIEndpoint>(ResultModel.ResultData["NorroLixDataEndPoint"]);
                    if (savedEndpoint != null)
                    {
                        if (savedEndpoint.Results?[0]?.Links?.NorrolixDataUrl != null)
                        {
                            apiEndpoint = savedEndpoint;
                            return apiEndpoint?.Results?[0]?.Links?.NorrolixDataUrl;
                        }
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }

            var endpoint = await DownloadEndpoint();
            // The stale saved copy is removed first so that the Add below cannot hit a duplicate
            // key.
            if (ResultModel.ResultData.ContainsKey("NorroLixDataEndPoint"))
            {
                ResultModel.ResultData.Remove("NorroLixDataEndPoint");
            }
            apiEndpoint = endpoint;
            // Only a response with links is saved and persisted; otherwise the null URL is
            // returned and nothing is cached.
            if (apiEndpoint?.Results?[0]?.Links != null)
            {
                var serialized = JsonConvert.SerializeObject(apiEndpoint);
                ResultModel.ResultData.Add("NorroLixDataEndPoint", serialized);
                ResultModel.ResultDataJson = JsonConvert.SerializeObject(ResultModel.ResultData);
                var repo = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
                await repo.UpdateAsync(ResultModel);
            }
            return apiEndpoint?.Results?[0]?.Links?.NorrolixDataUrl;
        }
            

        /// <summary>
        /// Uploads the result model and reads the response as an APIEndpoint; any exception gives
        /// null.
        /// </summary>
        private async Task<APIEndpoint> DownloadEndpoint()
        {
            try
            {
                var wrapperHelper = Soltenor.Resolve<IThirdPartyWrapperHelperService>();
                if (wrapperHelper.IsWrapperSession)
                {
                    // Both spellings of the user key are copied into ResultData under UserId; if
                    // both are present, the UserID value wins since it is written last.
                    if (wrapperHelper.WrapperData.ContainsKey("UserId"))
                    {
                        if (ResultModel.ResultData == null)
                        {
                            ResultModel.ResultData = new Dictionary<string, string>();
                        }
                        var userId = wrapperHelper.WrapperData["UserId"];
                        ResultModel.ResultData["UserId"] = userId;
                    }
                    if (wrapperHelper.WrapperData.ContainsKey("UserID"))
                    {
                        if (ResultModel.ResultData == null)
                        {
                            ResultModel.ResultData = new Dictionary<string, string>();
                        }
                        var userId = wrapperHelper.WrapperData["UserID"];
                        ResultModel.ResultData["UserId"] = userId;
                    }
                    // ResultDataJson is refreshed so the upload sends the added user ID.
                    ResultModel.ResultDataJson = JsonConvert.SerializeObject(ResultModel.ResultData);
                }

                var singleUploadTask = Soltenor.ResolveFirst<ISingleUploadTask>();
                var result = await singleUploadTask.UploadSingleResult<APIEndpoint>(ResultModel);

                return result;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Returns the analysed answers, preferring the copy cached in ResultData and fetching from
        /// the server when that copy is missing, unreadable, or has status processing or error.
        /// </summary>
        private async Task<DownloadModel> GetDownloadModel(string url, bool postResult = false)
        {
            DownloadModel dlModel = null;
            bool refetchAnswers = false;

            if (ResultModel.ResultData.ContainsKey("NorroLixAnswersDownloadedJson"))
            {
                try
                {
                    var answersJson = ResultModel.ResultData["NorroLixAnswersDownloadedJson"];
                    dlModel = JsonConvert.DeserializeObject<DownloadModel>(answersJson);
                    if (dlModel.results != null)
                    {
                        foreach (var entry in dlModel.results)
                        {
                            // Parameters are divided by 100 after each deserialisation, so 2500
                            // becomes 25; the cached JSON keeps the raw values.
                            entry.Parameter /= 100;
                        }
                    }

                    // Only a final status lets the cached copy stand.
                    if (dlModel.status == "processing" || dlModel.status == "error")
                    {
                        refetchAnswers = true;
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                    refetchAnswers = true;
                }
            }
            else {
                refetchAnswers = true;
            }

            if (refetchAnswers)
            {
                try
                {
                    const string key = "API-Base";
                    string apiBase = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>(key, "");
                    var remoteStorage = Soltenor.ResolveFirst<IRemoteStorage>();
                    // The passed URL is appended to the value of the API-Base resource to form the
                    // request address.
                    var answersJson = await remoteStorage.ReadString(apiBase + url);
                    dlModel = JsonConvert.DeserializeObject<DownloadModel>(answersJson);
                    if (dlModel.results != null)
                    {
                        foreach (var entry in dlModel.results)
                        {
                            entry.Parameter /= 100;
                        }
                    }

                    if (ResultModel.ResultData.ContainsKey("NorroLixAnswersDownloadedJson"))
                    {
                        ResultModel.ResultData.Remove("NorroLixAnswersDownloadedJson");
                    }
                    // The raw downloaded JSON replaces any cached copy and is persisted, so later
                    // runs can skip the request once the status is final.
                    ResultModel.ResultData.Add("NorroLixAnswersDownloadedJson", answersJson);
                    ResultModel.ResultDataJson = JsonConvert.SerializeObject(ResultModel.ResultData);
                    var repo = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
                    await repo.UpdateAsync(ResultModel);
                }
                catch (Exception e)
                {
                    e.ToString();
                    // Any failure here, including a download or parse error, returns null, which
                    // the caller treats as an error.
                    return null;
                }
            }

            return dlModel;
        }

        /// <summary>
        /// Entry point from the framework: stores the model and post flag in the static fields,
        /// then routes an invalid scan to its own page and any other scan to this one.
        /// </summary>
        public void OpenResultDetail(ApplicationResultModel model, bool postResult = false, bool multiResult = false, int resultNumber = 1)
        {
            ResultModel = model;
            PostResult = postResult;
            if (ResultModel?.ResultData == null)
            {
                ResultModel.ResultData = new Dictionary<string, string>();
            }

            
            var resultInterpretation = ResultModel;

            // Only the first interpretation is checked, compared case-insensitively against
            // invalid.
            if (resultInterpretation.Interpretations[0].Classification.ToLower() == "invalid")
            {
                InvalidScanViewModel vm = new InvalidScanViewModel();
                vm.ShowPage(PostResult);
                return;
            }


            // Navigation creates a new instance, which reads the static fields set above.
            ShowViewModel<ScanCompletionViewModel>();
        }
    }
}
