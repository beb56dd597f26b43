/*
 * Upload shape for a manual temperature test that adds device, location and hot and cold water
 * readings to PortalApiModel under the ILateralFlowTestDTO contract.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Newtonsoft.Json;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ManualTestDTO : PortalApiModel, ILateralFlowTestDTO
    {
        public string ReaderType { get; set; }
        public string DeviceMake { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string AppVersion { get; set; }
        public string Notes { get; set; }
        public double? GeolocationLatitude { get; set; }
        public double? GeolocationLongitude { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// These JSON keys contain spaces and differ from the property names, so anything reading
        /// the payload must use the attribute names.
        /// </summary>
        [JsonProperty("Hot Water Temperature")]
        public string HotWaterValue { get; set; }
        [JsonProperty("Cold Water Temperature")]
        public string ColdWaterValue { get; set; }
        /// <summary>
        /// Both readings are text, with their unit given separately here.
        /// </summary>
        public string TemperatureFormat { get; set; }
    }
}
