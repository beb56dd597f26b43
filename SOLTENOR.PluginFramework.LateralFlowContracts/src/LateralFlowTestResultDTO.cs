/*
 * Upload shape for a standard lateral flow result, built by LateralFlowTestResultDTOConverter from
 * a LateralFlowTestInterpretedResult; ModelToCsvService also handles it specially, listing its
 * inherited PortalApiModel properties along with its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SOLTENOR.PluginFramework.BaseContracts;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTestResultDTO : PortalApiModel, ILateralFlowTestDTO
    {
        /// <summary>
        /// The converter fills this with a new list holding the model's strips, or leaves it null
        /// when the model has none.
        /// </summary>
        public List<LateralFlowTestStrip> TestStrips { get; set; }
        public ObservableCollection<LateralFlowInterpretation> Interpretations { get; set; }
        public string ReaderType { get; set; }
        public string ReaderAnalysisType { get; set; }
        public string DeviceMake { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string DeviceID { get; set; }
        public string AppVersion { get; set; }
        public string SOLTENORImagingVersion { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Nullable, so when no coordinate is given the value stays null rather than becoming 0.
        /// </summary>
        public double? GeolocationLatitude { get; set; }
        public double? GeolocationLongitude { get; set; }
        public List<string> Barcode { get; set; }
        public string Operator { get; set; }
		public TimeStampInfo TimeStampInfo { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// The converter copies this into a new list only when the model's list is non-null.
        /// </summary>
        public List<CollectionData> CollectionData { get; set; }

		/// <summary>
		/// Set from the model's Base64DashboardImage.
		/// </summary>
		public string BasicImageString { get; set; }
        public ColourTestResult SVTResult { get; set; }
    }
}
