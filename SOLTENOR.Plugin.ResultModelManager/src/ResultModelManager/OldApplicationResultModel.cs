/*
 * Maps rows of the legacy SQLite table "Result" so that ResultRepository can read old databases
 * during migration. ConvertOldResult copies every column here except Id into a new
 * ApplicationResultModel. The migrated model is then saved through the repository's normal
 * encrypted insert. Values such as JSON payloads and Base64 images stay plain strings, and the
 * repository copies them without parsing or checking them.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SQLite;

namespace SOLTENOR.Plugin.ResultModelManager
{
    /// <summary>
    /// The table name must match the legacy file, because migration reads it with
    /// Table&lt;OldApplicationResultModel&gt;() on a connection to that file.
    /// </summary>
    [Table("Result")]
    public class OldApplicationResultModel
    {
        public string InterpretationJson { get; set; }
        public string DeviceMake { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string Notes { get; set; }
        public string AppVersion { get; set; }
        public string SOLTENORImagingVersion { get; set; }
        public string ReaderVersion { get; set; }
        public bool IsAnalysisOk { get; set; }
        public bool IsCollectionDone { get; set; }
        public string ReaderType { get; set; }
        public string ReaderAnalysisType { get; set; }
        public double? GeolocationLatitude { get; set; }
        public double? GeolocationLongitude { get; set; }
        public string BellelixResultJson { get; set; }
        public string BarcodeJson { get; set; }
        public string HotWaterValue { get; set; }
        public string ColdWaterValue { get; set; }
        public string TemperatureFormat { get; set; }
        public string TestStripsJson { get; set; }
        public string CollectionDataJson { get; set; }
        public string SVTResultJson { get; set; }
        public string Email { get; set; }
        public string FullImageBase64 { get; set; }
        public string UUID { get; set; }

        /// <summary>
        /// This key is not carried over, so the migrated model keeps whatever Id the factory's new
        /// model holds.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string AuthorisationID { get; set; }
        public string BatchName { get; set; }
        public string BatchID { get; set; }
        /// <summary>
        /// Migration reads old rows ordered by this column, newest first, and saves them in that
        /// order.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public string UniqueId { get; set; }
        public bool IsPending { get; set; }
        public string Operator { get; set; }
        public string StringLocation { get; set; }
        public string Base64DashboardImage { get; set; }
        public string TimeStampInfoJson { get; set; }
        public string ResultDataJson { get; set; }

    }
}
