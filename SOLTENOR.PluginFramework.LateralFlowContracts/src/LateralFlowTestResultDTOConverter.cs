/*
 * Maps an interpreted lateral flow result onto the upload DTO in a single ToDTO pass. Plain fields
 * are copied, the strip and collection lists get new containers that hold the same items, and JSON
 * text kept on the model is parsed into typed objects with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;
using Newtonsoft.Json;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTestResultDTOConverter : IDTOConverter<LateralFlowTestInterpretedResult, LateralFlowTestResultDTO>
    {
        public LateralFlowTestResultDTOConverter()
        {
        }

        public LateralFlowTestInterpretedResult FromDTO(LateralFlowTestResultDTO dto)
        {
            throw new NotImplementedException();
        }

        public LateralFlowTestResultDTO ToDTO(LateralFlowTestInterpretedResult model)
        {
            var dto = new LateralFlowTestResultDTO();
            var stripConverter = new LateralFlowTestStripDTOConverter();

            // When the model's strip list is null, dto.TestStrips stays null; the new list holds
            // the same strip objects, so a change to a strip shows in both the model and the DTO.
            if (model.TestStrips != null)
            {
                dto.TestStrips = new List<LateralFlowTestStrip>();
                foreach (var strip in model.TestStrips)
                {
                    dto.TestStrips.Add(strip);
                }
            }

            // Location and Operator fall back to an empty string, so the DTO never carries null
            // for either.
            dto.Location = model.StringLocation ?? "";
            dto.Operator = model.Operator ?? "";
            // The collection itself is shared with the model, not copied.
            dto.Interpretations = model.Interpretations;
            dto.ReaderType = model.ReaderType;
            dto.ReaderAnalysisType = model.ReaderAnalysisType;
            dto.Id = model.Id;
            dto.UniqueId = model.UniqueId;
            dto.Timestamp = model.Timestamp;
            dto.DeviceMake = model.DeviceMake;
            dto.DeviceModel = model.DeviceModel;
            dto.DeviceOS = model.DeviceOS;
            dto.DeviceID = model.DeviceID;
            dto.AppVersion = model.AppVersion;
            dto.SOLTENORImagingVersion = model.SOLTENORImagingVersion;
            dto.Notes = model.Notes;
            dto.GeolocationLatitude = model.GeolocationLatitude;
            dto.GeolocationLongitude = model.GeolocationLongitude;
            // BarcodeJson must be non-null JSON for a string list, or JsonConvert throws.
            dto.Barcode = JsonConvert.DeserializeObject<List<string>>(model.BarcodeJson);
            // This is the same object as the model's TimeStampInfo, so nulling the three members
            // below also clears them on the model; a null TimeStampInfo throws on the next line.
            dto.TimeStampInfo = model.TimeStampInfo;
            dto.TimeStampInfo.Stopwatch = null;
            dto.TimeStampInfo.DALREBEXStory = null;
            dto.TimeStampInfo.IterationTimes = null;
            // A standard upload always sends a null BatchID, while the Bellelix converter copies
            // the model's value.
            dto.BatchID = null;
            dto.BasicImageString = model.Base64DashboardImage;
            // The fallback keeps null text away from JsonConvert, which rejects null; empty text
            // gives a null QuestionnaireData, and the raw JSON is still sent next to it.
            dto.QuestionnaireData = JsonConvert.DeserializeObject<QuestionnaireData>(model.QuestionnaireDataJson ?? string.Empty);
            dto.QuestionnaireDataJson = model.QuestionnaireDataJson;
            
            if(model.CollectionData != null)
            {
                dto.CollectionData = new List<CollectionData>();
                foreach (var data in model.CollectionData)
                {
                    dto.CollectionData.Add(data);
                }
            }
            dto.SVTResult = model.SVTResult;
            // ReaderConfigurationsJson has no fallback, unlike the questionnaire text, so it must
            // hold JSON.
            dto.ReaderConfigurations = JsonConvert.DeserializeObject<ReaderConfigurationVersions>(model.ReaderConfigurationsJson);
			return dto;
        }
    }
}
