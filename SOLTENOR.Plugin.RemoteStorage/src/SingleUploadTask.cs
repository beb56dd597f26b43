/*
 * Uploads one locally stored test result to the remote results service and then brings local
 * storage in line with the outcome. It first checks that the record belongs to the current device
 * or user. It then rebuilds the model's typed fields from their JSON string copies, picks a DTO
 * converter package from those registered, and passes the model to
 * Synchronisation.UploadWithResponse. A non-default response counts as success: the model is
 * marked not pending and saved, and, when configured, the oldest uploaded results are deleted down
 * to a kept count.
 */
using Newtonsoft.Json;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SOLTENOR.Plugin.RemoteStorage
{
    public class SingleUploadTask : ISingleUploadTask
    {
        public async Task<T> UploadSingleResult<T>(ApplicationResultModel model)
        {
            IResultRepository < ApplicationResultModel > results = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
            IAuthentication auth = Soltenor.ResolveFirst<IAuthentication>();
            // The identity depends on how the session was authenticated: the device ID for device
            // sign-in, the username for user sign-in; any other method leaves id as initialised.
            string id = "";
            switch (auth.AuthMethod)
            {
                case AuthenticationMethod.Device:
                    id = Soltenor.ResolveFirst<IDeviceInformation>().DeviceID;
                    break;
                case AuthenticationMethod.User:
                    id = auth.CurrentSession.Username;
                    break;
            }

            // A result owned by another device or user is not uploaded, and the model is left
            // untouched.
            if (model.AuthorisationID != id)
            {
                return default(T);
            }

            // convert stuff
            if (model.TestStripsJson != null)
            {
                // Strips are first read as a plain list. If that throws, the string is read as a
                // whole ApplicationResultModel and its TestStrips are taken. If both fail, only a
                // log line is written and TestStrips keeps its previous value.
                try
                {
                    List<LateralFlowTestStrip> strips = JsonConvert.DeserializeObject<List<LateralFlowTestStrip>>(model.TestStripsJson);
                    model.TestStrips = strips;
                }
                catch
                {
                    try
                    {
                        //try older version... just in case
                        ApplicationResultModel oldResult = JsonConvert.DeserializeObject<ApplicationResultModel>(model.TestStripsJson);
                        model.TestStrips = oldResult.TestStrips;
                        Soltenor.Resolve<ILoggerService>().Print("Result TestStripsJson in the old format");
                    }
                    catch
                    {
                        Soltenor.Resolve<ILoggerService>().Print("Result TestStripsJson is invalid");
                    }
                }
            }

            // Unlike the strips, these parses have no catch of their own and come before the try
            // below, so malformed JSON in any of them throws out of this method.
            if (model.BarcodeJson != null)
            {
                List<string> barcodes = JsonConvert.DeserializeObject<List<string>>(model.BarcodeJson);
                model.Barcode = barcodes;
            }

            if (model.TimeStampInfoJson != null)
            {
                TimeStampInfo timestamps = JsonConvert.DeserializeObject<TimeStampInfo>(model.TimeStampInfoJson);
                model.TimeStampInfo = timestamps;
            }

            if (model.CollectionDataJson != null)
            {
                List<CollectionData> collectionData = JsonConvert.DeserializeObject<List<CollectionData>>(model.CollectionDataJson);
                model.CollectionData = collectionData;
            }

            if (model.SVTResultJson != null)
            {
                ColourTestResult sVTResult = JsonConvert.DeserializeObject<ColourTestResult>(model.SVTResultJson);
                model.SVTResult = sVTResult;
            }

            if (model.ResultDataJson != null)
            {
                Dictionary<string, string> resultData = JsonConvert.DeserializeObject<Dictionary<string, string>>(model.ResultDataJson);
                model.ResultData = resultData;
            }

            if(model.QuestionnaireDataJson != null)
            {
                QuestionnaireData qd = JsonConvert.DeserializeObject<QuestionnaireData>(model.QuestionnaireDataJson);
                model.QuestionnaireData = qd;
            }

            //get dto converters...
            try
            {

                // Exactly one registered package is used as is; zero or several fall back to the
                // built-in LateralFlowTestResultDTOConverter, with a warning logged.
                List<ILateralFlowTestDTOPackage> converters = Soltenor.ResolveAll<ILateralFlowTestDTOPackage>().ToList();
                T output;
                if(converters.Count == 1)
                {
                    ILateralFlowTestDTOPackage dtoPackage = converters.First();
                    // Typed on the DTO and converter interfaces so that any registered package's
                    // DTO and converter pair can be passed in.
                    Synchronisation<LateralFlowTestInterpretedResult, ILateralFlowTestDTO, IDTOConverter<LateralFlowTestInterpretedResult, ILateralFlowTestDTO>> syncMethod = new Synchronisation<LateralFlowTestInterpretedResult, ILateralFlowTestDTO, IDTOConverter<LateralFlowTestInterpretedResult, ILateralFlowTestDTO>>();
                    output = await syncMethod.UploadWithResponse<T>(model, dtoPackage.DTO, dtoPackage.Converter);
                }
                else
                {
                    if (converters.Count > 1)
                    {
                        ILoggerService logger = Soltenor.Resolve<ILoggerService>();
                        logger.Print("============WARNING=============");
                        logger.Print("| Multiple DTO conveters found |");
                        logger.Print("| Using default conveter       |");
                        logger.Print("============WARNING=============");
                    }
                    else if (converters.Count == 0)
                    {
                        ILoggerService logger = Soltenor.Resolve<ILoggerService>();
                        logger.Print("=========WARNING==========");
                        logger.Print("| No DTO conveter found  |");
                        logger.Print("| Using default conveter |");
                        logger.Print("=========WARNING==========");
                    }
                    Synchronisation<LateralFlowTestInterpretedResult, LateralFlowTestResultDTO, LateralFlowTestResultDTOConverter> defaultOutput = new Synchronisation<LateralFlowTestInterpretedResult, LateralFlowTestResultDTO, LateralFlowTestResultDTOConverter>();
                    output = await defaultOutput.UploadWithResponse<T>(model, new LateralFlowTestResultDTO(), new LateralFlowTestResultDTOConverter());
                }

                // Success is judged only by the deserialized response differing from default(T);
                // for a reference T, a null response leaves the model pending and returns default.
                if (!EqualityComparer<T>.Default.Equals(output, default(T)))
                {
                    //success... Mark as Uploaded, Update...
                    model.IsPending = false;
                    // The cleared pending flag is saved before pruning looks up the uploaded
                    // results.
                    await results.UpdateAsync(model);

                    bool doDelete = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("DeleteResultAfterUpload", false);
                    if (doDelete)
                    {
                        List<ApplicationResultModel> UploadedResults = await results.GetUploadedResultsAsync();
                        // Sorted oldest first so the loop removes from the front. For example, 13
                        // uploaded results with the default keep count of 10 delete the 3 oldest;
                        // a keep count of 0 deletes them all.
                        UploadedResults = UploadedResults.OrderBy(x => x.Timestamp).ToList();
                        int resultsToKeepInApp = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("NumberOfResultsToKeep", 10);
                        while (UploadedResults.Count > resultsToKeepInApp)
                        {
                            ApplicationResultModel currentResult = UploadedResults.First();
                            await results.DeleteAsync(currentResult);
                            // Removing the item from the local list as well keeps Count in step,
                            // so the loop ends.
                            UploadedResults.Remove(currentResult);
                        }
                    }
                    return output;

                }
            }
            catch(System.Exception e)
            {
                // Exceptions from conversion, upload, saving or pruning all land here; one thrown
                // after the server accepted the result still makes the method return default(T).
                ILoggerService logger = Soltenor.Resolve<ILoggerService>();
                logger.Log(LogLevel.Error, "SingleUploadTask failed. Exception thrown.");
                logger.Print($"SingleUploadTask failed.  Exception: {e}");
            }
            // Reached after an unsuccessful response or a caught exception.
            return default(T);
        }
    }
}
