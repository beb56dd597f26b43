/*
 * Copies an interpreted result's device, timing, geolocation and water-temperature fields into a
 * new ManualTestDTO for upload.
 */
using System;
using SOLTENOR.PluginFramework.BaseContracts;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Maps a manual water-temperature reading into its upload object.
    /// </summary>
    public class ManualTestDTOConverter : IDTOConverter<LateralFlowTestInterpretedResult, ManualTestDTO>
    {
        public ManualTestDTOConverter()
        {
        }

        public LateralFlowTestInterpretedResult FromDTO(ManualTestDTO dto)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each call builds a fresh DTO, and a null model throws as soon as its first property is
        /// read.
        /// </summary>
        public ManualTestDTO ToDTO(LateralFlowTestInterpretedResult model)
        {
            // Operator and UniqueId are always sent as null, whatever the model holds. The cold
            // and hot water readings are turned into text through ToString, and Location takes the
            // model's StringLocation value.
            return new ManualTestDTO
            {
                Operator = null,
                ReaderType = model.ReaderType,
                Id = model.Id,
                UniqueId = null,
                Timestamp = model.Timestamp,
                DeviceMake = model.DeviceMake,
                DeviceModel = model.DeviceModel,
                DeviceOS = model.DeviceOS,
                AppVersion = model.AppVersion,
                Notes = model.Notes,
                GeolocationLatitude = model.GeolocationLatitude,
                GeolocationLongitude = model.GeolocationLongitude,
                ColdWaterValue = model.ColdWaterValue.ToString(),
                HotWaterValue = model.HotWaterValue.ToString(),
                TemperatureFormat = model.TemperatureFormat,
                Location = model.StringLocation
            };
        }
    }
}
