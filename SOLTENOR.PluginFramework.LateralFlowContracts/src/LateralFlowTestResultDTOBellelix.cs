/*
 * Upload shape for the Bellelix result, filled by LateralFlowTestResultDTOConverter_Bellelix;
 * compared with the standard DTO it adds BellelixResult and Email and has no Location, Operator,
 * imaging version, collection data or dashboard image.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Bellelix upload; it does not implement ILateralFlowTestDTO, unlike the standard result.
    /// </summary>
    public class LateralFlowTestResultDTOBellelix : PortalApiModel
    {
        public List<LateralFlowTestStrip> TestStrips { get; set; }
        public ObservableCollection<LateralFlowInterpretation> Interpretations { get; set; }
        /// <summary>
        /// Parsed by the converter from the model's BellelixResultJson text.
        /// </summary>
        public BellelixResult BellelixResult { get; set; }
        public string ReaderType { get; set; }
        public string ReaderAnalysisType { get; set; }
        public string DeviceMake { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string DeviceID { get; set; }
        public string AppVersion { get; set; }
        public string Notes { get; set; }
        public double? GeolocationLatitude { get; set; }
        public double? GeolocationLongitude { get; set; }
        public List<string> Barcode { get; set; }
        /// <summary>
        /// This is the same object as the model's TimeStampInfo, and the converter clears its
        /// stopwatch, story and iteration times before upload.
        /// </summary>
        public TimeStampInfo TimeStampInfo { get; set; }
        /// <summary>
        /// Copied unchanged from the model's Email.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// The Bellelix converter never sets ColourTestResults, so it stays null.
        /// </summary>
        public List<ColourTestResult> ColourTestResults { get; set; }
    }
}
