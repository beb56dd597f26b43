/*
 * Describes a lateral flow test result on top of IBaseResult. It holds analysis and collection
 * flags, reader details, notes and optional coordinates, together with strip, barcode, colour
 * analysis and SVT data, several of them also as JSON strings.
 */
using System.Collections.Generic;

using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILateralFlowTestResult : IBaseResult
    {
        bool IsAnalysisOk { get; set; }
        bool IsCollectionDone { get; set; }
        string ReaderType { get; set; }
        string ReaderAnalysisType { get; set; }
        string Notes { get; set; }
        /// <summary>
        /// Latitude and longitude are nullable, so a result may have no location.
        /// </summary>
        double? GeolocationLatitude { get; set; }
        double? GeolocationLongitude { get; set; }
        /// <summary>
        /// DeviceID has only a getter, so callers that use this interface cannot set it.
        /// </summary>
        string DeviceID { get; }

        List<LateralFlowTestStrip> TestStrips { get; set; }
        string TestStripsJson { get; set; }
        string BarcodeJson { get; set; }
        BellelixResult BellelixResult { get; set; }
        string CollectionDataJson { get; set; }
        List<List<ColourResult>> ColourAnalyserResults { get; set; }
        ColourTestResult SVTResult { get; set; }
        string SVTResultJson { get; set; } 
        string Email { get; set; }
    }
}
