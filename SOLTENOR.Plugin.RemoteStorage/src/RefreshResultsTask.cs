/*
 * Uploads locally stored test results that are still pending to a remote portal, at most once per
 * configured delay. RunTask checks the throttle, optionally prunes old results, and then walks the
 * repository's pending results when the API is connected and a portal is required. It uploads only
 * the results whose AuthorisationID matches the current device or user, choosing a synchronisation
 * path by ReaderType, and marks each uploaded result as no longer pending. Services are resolved
 * lazily from Soltenor and cached per instance. LastRun is static, so the throttle is shared by
 * every instance in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Newtonsoft.Json;

namespace SOLTENOR.Plugin.RemoteStorage
{
    public class RefreshResultsTask : INetworkTask, IRefreshResultTask
    {
        #region Properties

        #region Properties - Injected

        /// <summary>
        /// Each injected service is resolved from Soltenor on first access and cached in its
        /// backing field. Logger uses Resolve while the others use ResolveFirst.
        /// </summary>
        private ILoggerService _logger;
        public ILoggerService Logger 
        {
            get => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        }

        private IResultRepository<ApplicationResultModel> _resultRepo;
        public IResultRepository<ApplicationResultModel> ResultRepo 
        {
            get => _resultRepo ?? (_resultRepo = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>());
        }

        private IResourceProxy _resourceProxy;
        public IResourceProxy ResourceProxy 
        {
            get => _resourceProxy ?? (_resourceProxy = Soltenor.ResolveFirst<IResourceProxy>());
        }

        private IKeyStore _keyStore;
        public IKeyStore KeyStore 
        { 
            get => _keyStore ?? (_keyStore = Soltenor.ResolveFirst<IKeyStore>()); 
        }

        /// <summary>
        /// Write-only and static, so it cannot use the cached KeyStore field and resolves the key
        /// store on every set. The value is stored with DateTime.ToString(), so the text follows
        /// the current culture's date format.
        /// </summary>
        private static DateTime LastSuccess
        {
            set => Soltenor.ResolveFirst<IKeyStore>().SetKey("LAST_RESULT_UPLOAD", value.ToString());
        }

        #endregion

        #region Properties - Local Storage

        /// <summary>
        /// Starts at DateTime.MinValue, so the first RunTask in the process always passes the
        /// throttle check.
        /// </summary>
        private static DateTime LastRun { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Returns the outcome of the last default-path (lateral flow) upload attempted in this
        /// run. Manual and Biocide uploads never change it, and a skipped or disconnected run
        /// returns false.
        /// </summary>
        public async Task<bool> RunTask()
        {
            //Should we be checking for a stale result now?
            var delay = ResourceProxy.GetResource("RefreshResultDelaySeconds", 5);
            // TimeSpan(0,0,delay) is delay seconds. With delay 5 and LastRun 10:00:00, a call at
            // 10:00:04 compares against 09:59:59, which is not later than LastRun, so the run is
            // skipped. A call at 10:00:06 compares against 10:00:01, so the run proceeds. LastRun
            // is reset before any work, so a run that fails still starts a new delay.
            if (LastRun < DateTime.Now - new TimeSpan(0,0,delay))
            {
                //We've passed the Refresh Result timeout  
                LastRun = DateTime.Now;

                Logger.Print("Refreshing Results");
                // The await runs two count queries on the repository before the log line is built.
                Logger.Log(LogLevel.Debug, "Refreshing Results: Task Started - " + await PendingAndUploadedResults());

                bool success = false;

                var api = Soltenor.ResolveFirst<IAPITools>();
                // Old results are pruned before the connectivity check, so pruning happens even
                // when nothing can be uploaded.
                if (ResourceProxy.GetResource("EnableMaximumResultAge", false))
                    await ResultRepo.DeleteOldResultsAsync();

                var isPortalRequired = ResourceProxy.GetResource("IsPortalRequired", false);
                // When either condition is false the loop is skipped, and the run logs completion
                // and returns false.
                if (api.IsConnected && isPortalRequired)
                {
                    var pendingResults = await ResultRepo.GetPendingResultsAsync();

                    for (var i = 0; i < pendingResults.Count; i++)
                    {
                        var Result = pendingResults[i];

                        // Results are checked for IsPending again even though they came from the
                        // pending query.
                        if (Result.IsPending)
                        {
                            // Authentication is resolved for each result. For an AuthMethod other
                            // than Device or User, username keeps its initial value.
                            var authInfo = Soltenor.ResolveFirst<IAuthentication>();
                            string username = "";
                            switch (authInfo.AuthMethod)
                            {
                                case AuthenticationMethod.Device:
                                    username = Soltenor.ResolveFirst<IDeviceInformation>().DeviceID;
                                    break;

                                case AuthenticationMethod.User:
                                    username = authInfo.CurrentSession.Username;
                                    break;
                            }

                            //Is result created by current user
                            if (Result.AuthorisationID == username)
                            {
                                // Results created by another device or user are left untouched and
                                // stay pending. Manual results go through ManualTestDTO. A failed
                                // upload or an exception only logs, leaving the result pending for
                                // a later run.
                                if (Result.ReaderType == "Manual")
                                {
                                    Logger.Print("Refreshing Manual Results");
                                    try
                                    {
                                        var synchronisation = new Synchronisation<LateralFlowTestInterpretedResult, ManualTestDTO, ManualTestDTOConverter>();

                                        if (await synchronisation.Upload(Result, new ManualTestDTO(), new ManualTestDTOConverter()))
                                        { 
                                            Result.IsPending = false;
                                            await ResultRepo.UpdateAsync(Result);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Print("Can't save result.  Exception: " + e);
                                    }
                                }
                                else if (Result.ReaderType == "Biocide")
                                {
                                    // Same handling as Manual but with the Biocide DTO and
                                    // converter. Neither branch changes success or LastSuccess.
                                    Logger.Print("Refreshing Biocide Results");
                                    try
                                    {
                                        var synchronisation = new Synchronisation<LateralFlowTestInterpretedResult, BiocideTestDTO, BiocideTestDTOConverter>();

                                        if (await synchronisation.Upload(Result, new BiocideTestDTO(), new BiocideTestDTOConverter()))
                                        { 
                                            Result.IsPending = false;
                                            await ResultRepo.UpdateAsync(Result);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Print("Can't save result.  Exception: " + e);
                                    }
                                }
                                else
                                {

                                    // Test strips are tried first as a plain list, then as a whole
                                    // ApplicationResultModel whose TestStrips are copied. If both
                                    // fail, the failure is only logged, TestStrips stays as it
                                    // was, and the upload still goes ahead.
                                    if (Result.TestStripsJson != null)
                                    {
                                        try
                                        {
                                            var teststrips = JsonConvert.DeserializeObject<List<LateralFlowTestStrip>>(Result.TestStripsJson);
                                            Result.TestStrips = teststrips;
                                        }
                                        catch
                                        {
                                            //Try and deserialize the old version
                                            try
                                            {
                                                var teststrips = JsonConvert.DeserializeObject<ApplicationResultModel>(Result.TestStripsJson);
                                                Result.TestStrips = teststrips.TestStrips;
                                                Soltenor.Resolve<ILoggerService>().Print("Result TestStripsJson in the old format");
                                            }
                                            catch
                                            {
                                                Soltenor.Resolve<ILoggerService>().Print("Result TestStripsJson is invalid");
                                            }
                                        }
                                    }
                                            
                                    try
                                    {
                                    if (Result.BarcodeJson != null)
                                    {
                                        // Unlike TestStripsJson, a failure in these
                                        // deserialisations skips the upload of this result; it is
                                        // logged, stays pending, and the loop moves on to the next
                                        // result.
                                        var barcode = JsonConvert.DeserializeObject<List<string>>(Result.BarcodeJson);
                                        Result.Barcode = barcode;
                                    }
                                            
                                    if (Result.TimeStampInfoJson != null)
                                    {
                                        var timestamp = JsonConvert.DeserializeObject<TimeStampInfo>(Result.TimeStampInfoJson);
                                        Result.TimeStampInfo = timestamp;
                                    }

                                    if (Result.CollectionDataJson != null)
                                    {
                                        var collection = JsonConvert.DeserializeObject<List<CollectionData>>(Result.CollectionDataJson);
                                        Result.CollectionData = collection;
                                    }
                                            
                                    if (Result.SVTResultJson != null)
                                    {
                                        var svtresult = JsonConvert.DeserializeObject<ColourTestResult>(Result.SVTResultJson);
                                        Result.SVTResult = svtresult;
                                    }
                                            
                                    if (Result.ResultDataJson != null)
                                    {
                                        var resultdata = JsonConvert.DeserializeObject<Dictionary<string, string>>(Result.ResultDataJson);
                                        Result.ResultData = resultdata;
                                    }

                                    if (Result.QuestionnaireDataJson != null)
                                    {
                                        var questionnaireData = JsonConvert.DeserializeObject<QuestionnaireData>(Result.QuestionnaireDataJson);
                                        Result.QuestionnaireData = questionnaireData;
                                    }
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Print("Result data is invalid.  Exception: " + e);
                                        continue;
                                    }

                                    try
                                    {
                                        // Awaiting the Task.Run keeps results uploaded one at a
                                        // time. An exception thrown inside the lambda surfaces
                                        // through the await and is caught below, so one failing
                                        // result does not stop the loop.
                                        await Task.Run(async () => 
                                        {
                                            #region Custom DTO Conversion
                                            var dtoPackages = Soltenor.ResolveAll<ILateralFlowTestDTOPackage>().ToList();

                                            // Exactly one registered DTO package supplies its own
                                            // DTO and converter. Zero or several fall through to
                                            // the built-in LateralFlowTestResultDTO path after the
                                            // warning.
                                            if (dtoPackages.Count == 1)
                                            {
                                                var dtoPackage = dtoPackages.First();
                                                var synchronisation = new Synchronisation<LateralFlowTestInterpretedResult, ILateralFlowTestDTO, IDTOConverter<LateralFlowTestInterpretedResult, ILateralFlowTestDTO>>();

                                                // success is captured from the enclosing method, so
                                                // each default-path result overwrites the previous
                                                // value.
                                                success = await synchronisation.Upload(Result, dtoPackage.DTO, dtoPackage.Converter);
                                            }
                                            else
                                            {
                                                if (dtoPackages.Count > 1)
                                                {
                                                    Logger.Print("============WARNING=============");
                                                    Logger.Print("| Multiple DTO conveters found |");
                                                    Logger.Print("| Using default conveter       |");
                                                    Logger.Print("============WARNING=============");
                                                }
                                                else if (dtoPackages.Count == 0)
                                                {
                                                    Logger.Print("=========WARNING==========");
                                                    Logger.Print("| No DTO conveter found  |");
                                                    Logger.Print("| Using default conveter |");
                                                    Logger.Print("=========WARNING==========");
                                                }
                                            #endregion

                                                var synchronisation = new Synchronisation<LateralFlowTestInterpretedResult, LateralFlowTestResultDTO, LateralFlowTestResultDTOConverter>();

                                                success = await synchronisation.Upload(Result, new LateralFlowTestResultDTO(), new LateralFlowTestResultDTOConverter());
                                            }

                                            // LastSuccess is written before the pending flag is
                                            // cleared and saved. If UpdateAsync throws, the key
                                            // store still records the upload time while the result
                                            // remains pending in the repository.
                                            if (success)
                                            {
                                                LastSuccess = DateTime.Now;
                                                Result.IsPending = false;
                                                await ResultRepo.UpdateAsync(Result);

                                                // Uploaded results are sorted oldest first by
                                                // Timestamp and deleted from the front until the
                                                // count reaches NumberOfResultsToKeep (default 10).
                                                // For example, 13 uploaded results with the default
                                                // limit deletes the three oldest. The limit is read
                                                // again from the resource proxy on every loop check.
                                                if (ResourceProxy.GetResource("DeleteResultAfterUpload", false))
                                                {
                                                    var UploadedResults = await ResultRepo.GetUploadedResultsAsync();
                                                    UploadedResults = UploadedResults.OrderBy(x => x.Timestamp).ToList();

                                                    while (UploadedResults.Count > ResourceProxy.GetResource("NumberOfResultsToKeep", 10))
                                                    {
                                                        var currentResult = UploadedResults.First();
                                                        await ResultRepo.DeleteAsync(currentResult);
                                                        UploadedResults.Remove(currentResult);
                                                    }
                                                }
                                            }
                                        });
                                    }
                                    catch (Exception e)
                                    {
                                        // Any exception thrown before UpdateAsync completes leaves
                                        // the result pending, so it will be retried on a later
                                        // run.
                                        Logger.Log(LogLevel.Error, "RefreshResultsTask failed. Exception thrown.");
                                        Logger.Print("RefreshResultsTask failed.  Exception: " + e);
                                    }
                                }
                            }
                        }
                    }
                }

                // The counts are re-read after the loop, so they reflect the uploads and deletions
                // made in this run.
                Logger.Log(LogLevel.Debug, "Refreshing Results: Task Complete - " + await PendingAndUploadedResults());

                return success;
            }
            // Reached only while the delay has not expired. LastRun is left unchanged, so the next
            // eligible time does not move.
            Logger.Log(LogLevel.Debug, "Refreshing Results: Task Skipped - Task Delay Has Not Expired - " + await PendingAndUploadedResults());

            return false;
        }

        /// <summary>
        /// Builds a summary string for the debug log. The uploaded count is derived as total minus
        /// pending: 12 results with 3 pending give "Pending Results : 3 Uploaded Results : 9".
        /// </summary>
        private async Task<string> PendingAndUploadedResults()
        {
            string format = "Pending Results : {0} Uploaded Results : {1}";
            var pendingResults = await ResultRepo.PendingResultsCountAsync();
            var uploadedResults = await ResultRepo.ResultCountAsync() - pendingResults;
            return string.Format(format, pendingResults, uploadedResults);
        }
    }
}
