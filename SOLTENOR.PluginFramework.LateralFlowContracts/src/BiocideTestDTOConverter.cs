/*
 * Turns an interpreted lateral flow result into a BiocideTestDTO by copying its fields one to one;
 * only this outward direction is implemented, and converting a DTO back throws.
 */
using System;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Converts interpreted results for upload. Conversion back is not supported.
    /// </summary>
    public class BiocideTestDTOConverter : IDTOConverter<LateralFlowTestInterpretedResult, BiocideTestDTO>
    {
        public BiocideTestDTOConverter()
        {
        }

        public LateralFlowTestInterpretedResult FromDTO(BiocideTestDTO dto)
        {
            // Any call fails with NotSupportedException, so code holding this converter must only
            // use ToDTO.
            throw new NotSupportedException();
        }

        public BiocideTestDTO ToDTO(LateralFlowTestInterpretedResult model)
        {

            // A null model fails here with NullReferenceException on the first member read.
            return new BiocideTestDTO()
            {
                ReaderType = model.ReaderType,
                Id = model.Id,
                Timestamp = model.Timestamp,
                DeviceMake = model.DeviceMake,
                DeviceModel = model.DeviceModel,
                DeviceOS = model.DeviceOS,
                AppVersion = model.AppVersion,
                Notes = model.Notes,
                GeolocationLatitude = model.GeolocationLatitude.ToString(),
                GeolocationLongitude = model.GeolocationLongitude.ToString(),
                BiocideName = model.ColdWaterValue,
                BiocideUnit = model.TemperatureFormat,
                BiocideValue = model.HotWaterValue,
                Location = model.StringLocation,
                IsPending = model.IsPending
            };

        }
    }
}
