/*
 * Builds the outgoing DTO for an interpreted lateral flow test result. ToDTO copies most values
 * directly and rebuilds the strip and collection lists around the model's own items. It parses
 * three JSON text fields into objects, clears timing diagnostics on the shared TimeStampInfo, and
 * then returns the DTO.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowTestResultDTOConverter : IDTOConverter<LateralFlowTestInterpretedResult, ILateralFlowTestDTO>
    {
        public LateralFlowTestResultDTOConverter()
        {
        }
        
        public LateralFlowTestInterpretedResult FromDTO(ILateralFlowTestDTO dto)
        {
            throw new NotImplementedException();
        }

        public ILateralFlowTestDTO ToDTO(LateralFlowTestInterpretedResult model)
        {
            var result = new LateralFlowTestResultDTO();

            // Only the list itself is new, because its strips are the model's objects; a null
            // model list leaves the DTO list null rather than empty.
            if (model.TestStrips != null)
            {
                result.TestStrips = new List<LateralFlowTestStrip>();
                foreach (LateralFlowTestStrip testStrip in model.TestStrips)
                {
                    result.TestStrips.Add(testStrip);
                }
            }

            // Only Location and Operator fall back to empty strings; every other string below
            // passes through as it is and may be null.
            result.Location = model.StringLocation ?? string.Empty;
            result.Operator = model.Operator ?? string.Empty;
            result.Interpretations = model.Interpretations;

            result.ReaderType = model.ReaderType;
            result.ReaderAnalysisType = model.ReaderAnalysisType;

            result.Id = model.Id;
            result.UniqueId = model.UniqueId;
            result.Timestamp = model.Timestamp;

            result.DeviceMake = model.DeviceMake;
            result.DeviceModel = model.DeviceModel;
            result.DeviceOS = model.DeviceOS;
            result.DeviceID = model.DeviceID;

            result.AppVersion = model.AppVersion;
            result.SOLTENORImagingVersion = model.SOLTENORImagingVersion;
            result.Notes = model.Notes;
            result.GeolocationLatitude = model.GeolocationLatitude;
            result.GeolocationLongitude = model.GeolocationLongitude;

            // Missing JSON becomes an empty string, for which Json.NET returns null, so Barcode
            // ends up null rather than an empty list; malformed JSON throws.
            result.Barcode = JsonConvert.DeserializeObject<List<string>>(model.BarcodeJson ?? string.Empty);

            // TimeStampInfo is a shared reference, so clearing these three members also clears
            // them on the model's object; a null TimeStampInfo throws at the next line.
            result.TimeStampInfo = model.TimeStampInfo;
            result.TimeStampInfo.Stopwatch = null;
            result.TimeStampInfo.DALREBEXStory = null;
            result.TimeStampInfo.IterationTimes = null;

            result.ResultData = model.ResultData;
            // BatchID is always cleared, whatever the model holds.
            result.BatchID = null; 

            result.BasicImageString = model.Base64DashboardImage;

            // The parsed object and its source text are both kept; missing text gives a null
            // object, as with Barcode.
            result.QuestionnaireData = JsonConvert.DeserializeObject<QuestionnaireData>(model.QuestionnaireDataJson ?? string.Empty);
            result.QuestionnaireDataJson = model.QuestionnaireDataJson;

            if (model.CollectionData != null)
            {
                result.CollectionData = new List<CollectionData>();
                foreach (CollectionData collectionData in model.CollectionData)
                {
                    result.CollectionData.Add(collectionData);
                }
            }
            
            result.SVTResult = model.SVTResult;

            // Parsed by the same rule as Barcode and QuestionnaireData.
            result.ReaderConfigurations = JsonConvert.DeserializeObject<ReaderConfigurationVersions>(model.ReaderConfigurationsJson ?? string.Empty);
            
            return result;
        }
    }
}
