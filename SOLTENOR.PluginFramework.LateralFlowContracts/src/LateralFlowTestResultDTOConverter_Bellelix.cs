/*
 * Builds a LateralFlowTestResultDTOBellelix from an interpreted result in a single ToDTO pass. It
 * copies the shared fields the same way as the standard converter, parses BellelixResultJson and
 * passes BatchID and Email through.
 */
using System;
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;
using Newtonsoft.Json;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Upload mapping for the Bellelix variant, which carries BellelixResult, BatchID and Email but
    /// no Location or Operator.
    /// </summary>
    public class LateralFlowTestResultDTOConverter_Bellelix : IDTOConverter<LateralFlowTestInterpretedResult, LateralFlowTestResultDTOBellelix>
    {
        public LateralFlowTestResultDTOConverter_Bellelix()
        {
        }

        public LateralFlowTestInterpretedResult FromDTO(LateralFlowTestResultDTOBellelix dto)
        {
            throw new NotImplementedException();
        }

        public LateralFlowTestResultDTOBellelix ToDTO(LateralFlowTestInterpretedResult model)
        {
            var dto = new LateralFlowTestResultDTOBellelix();
            var stripConverter = new LateralFlowTestStripDTOConverter();

            // There is no null check here: a model whose TestStrips is null throws, and otherwise
            // the DTO always gets a new list that holds the model's own strip objects.
            dto.TestStrips = new List<LateralFlowTestStrip>();
            foreach (var strip in model.TestStrips)
            {
                dto.TestStrips.Add(strip);
            }

            // BellelixResultJson must hold valid JSON; null or malformed text throws.
            dto.BellelixResult = JsonConvert.DeserializeObject<BellelixResult>(model.BellelixResultJson);
            // The collection reference is shared with the model, not copied.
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
            dto.Notes = model.Notes;
            dto.GeolocationLatitude = model.GeolocationLatitude;
            dto.GeolocationLongitude = model.GeolocationLongitude;
            // BarcodeJson is parsed the same way, so it too must not be null.
            dto.Barcode = JsonConvert.DeserializeObject<List<string>>(model.BarcodeJson);
            // This is the same object as the model's TimeStampInfo, so the three nulls below also
            // clear those members on the model; a null TimeStampInfo throws on the next line.
            dto.TimeStampInfo = model.TimeStampInfo;
            dto.TimeStampInfo.Stopwatch = null;
            dto.TimeStampInfo.DALREBEXStory = null;
            dto.TimeStampInfo.IterationTimes = null;
            // Carries the model's batch, whereas the standard converter always sends null.
            dto.BatchID = model.BatchID;
            dto.Email = model.Email;

            return dto;
        }
    }
}
