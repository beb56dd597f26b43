/*
 * Upload shape for a biocide test that adds device, location and biocide reading fields to the
 * PortalApiModel base and the ILateralFlowTestDTO contract.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Newtonsoft.Json;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class BiocideTestDTO : PortalApiModel, ILateralFlowTestDTO
    {
        public string ReaderType { get; set; }
        public string DeviceMake { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string AppVersion { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Coordinates are text here, while ManualTestDTO and the result DTOs use nullable doubles.
        /// </summary>
        public string GeolocationLatitude { get; set; }
        public string GeolocationLongitude { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// These attributes set the JSON keys explicitly, and each key matches its property name.
        /// </summary>
        [JsonProperty("BiocideName")]
        public string BiocideName { get; set; }
		[JsonProperty("BiocideValue")]
		public string BiocideValue { get; set; }
		[JsonProperty("BiocideUnit")]
		public string BiocideUnit { get; set; }
    }
}
