/*
 * Describes a lateral-flow test result as captured: the device and software versions, reader
 * choice and analysis type, status flags, geolocation, water temperatures, barcode, strips, colour
 * analysis and batch. Several members come in pairs: an ignored object that SQLite does not store,
 * and a Secure-marked JSON string that it does (BellelixResult, TestStrips, CollectionData and
 * SVTResult, each with a matching string). Nothing in the class keeps a pair in step, so code that
 * changes the object must also write its string before saving. DeviceID has no stored value and is
 * fetched from the registered IDeviceInformation on every read.
 */
using System;
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;
using SQLite;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Base class containing objects collated during the image capture process
    /// </summary>
    public class LateralFlowTestResult : BaseResult, ILateralFlowTestResult
    {

        /// <summary>
        /// Identification data - Make & model of test phone
        /// </summary>
        [Secure(nameof(DeviceMake))]
        public string DeviceMake { get; set; }
        [Secure(nameof(DeviceModel))]
        public string DeviceModel { get; set; }
        [Secure(nameof(DeviceOS))]
        public string DeviceOS { get; set; }
        /// <summary>
        /// User Notes
        /// </summary>
        [Secure(nameof(Notes))]
        public string Notes { get; set; }
        /// <summary>
        /// Application version
        /// </summary>
        [Secure(nameof(AppVersion))]
        public string AppVersion { get; set; }

        /// <summary>
        /// SOLTENOR.Imaging version
        /// </summary>
        [Secure(nameof(SOLTENORImagingVersion))]
        public string SOLTENORImagingVersion { get; set; }
        /// <summary>
        /// Reader dependency version
        /// </summary>
        [Secure(nameof(ReaderVersion))]
        public string ReaderVersion { get; set; }

        /// <summary>
        /// Holding bit for analysis check
        /// </summary>
        public bool IsAnalysisOk { get; set; }

        /// <summary>
        /// Holding bit for collection check
        /// </summary>
        public bool IsCollectionDone { get; set; }

        /// <summary>
        /// Which test reader to use
        /// </summary>
        [Secure(nameof(ReaderType))]
        public string ReaderType { get; set; }

        /// <summary>
        /// Reader analysis type
        /// </summary>
        [Secure(nameof(ReaderAnalysisType))]
        public string ReaderAnalysisType { get; set; }

        // Geolocation
        public double? GeolocationLatitude { get; set; }
        /// <summary>
        /// Both coordinates are nullable, so a result without a location stores null rather than
        /// zero.
        /// </summary>
        public double? GeolocationLongitude { get; set; }
        /// <summary>
        /// Kept only in memory, with no JSON companion here, so timing data is gone once the result
        /// is reloaded from the table.
        /// </summary>
        [Ignore]
        public TimeStampInfo TimeStampInfo { get; set; }
        /// <summary>
        /// The in-memory form; BellelixResultJson below is what is stored, and the two are not
        /// linked automatically.
        /// </summary>
        [Ignore]
        public BellelixResult BellelixResult { get; set; }

        [Secure(nameof(BellelixResultJson))]
        public string BellelixResultJson { get; set; }
        
        /// <summary>
        /// The text counterpart of the inherited Barcode list; nothing here converts between them.
        /// </summary>
        [Secure(nameof(BarcodeJson))]
        public string BarcodeJson { get; set; }
        
        /// <summary>
        /// The two water values and TemperatureFormat are plain strings; no parsing or unit
        /// conversion happens in this class.
        /// </summary>
        [Secure(nameof(HotWaterValue))]
        public string HotWaterValue { get; set; }
        
        [Secure(nameof(ColdWaterValue))]
        public string ColdWaterValue { get; set; }
        
        [Secure(nameof(TemperatureFormat))]
        public string TemperatureFormat { get; set; }

        /// <summary>
        /// The stored form of TestStrips; it must be written before saving for the strips to
        /// survive a reload.
        /// </summary>
        [Secure(nameof(TestStripsJson))]
        public string TestStripsJson { get; set; }

        /// <summary>
        /// Specific ID for device used by trial date acquisition
        /// </summary>
        public string DeviceID { get => Soltenor.ResolveFirst<IDeviceInformation>().DeviceID; }

        /// <summary>
        /// The stored form of CollectionData; it follows the same rule as the other JSON pairs.
        /// </summary>
        [Secure(nameof(CollectionDataJson))]
        public string CollectionDataJson { get; set; }

        [Ignore]
        public List<CollectionData> CollectionData { get; set; }

        [Ignore]
        public List<LateralFlowTestStrip> TestStrips { get; set; }

        /// <summary>
        /// Ignored and with no string companion, so these nested colour results are lost when the
        /// result is reloaded.
        /// </summary>
        [Ignore]
        public List<List<ColourResult>> ColourAnalyserResults { get; set; }

        [Ignore]
        public ColourTestResult SVTResult { get; set; }

        /// <summary>
        /// The stored form of SVTResult.
        /// </summary>
        [Secure(nameof(SVTResultJson))]
        public string SVTResultJson { get; set; }


        [Secure(nameof(Email))]
        public string Email { set; get; }

        /// <summary>
        /// The batch object is not stored; the link to a batch persists only through the inherited
        /// BatchID and BatchName.
        /// </summary>
        [Ignore]
        public BaseBatch Batch { get; set; }

        /// <summary>
        /// This has neither Ignore nor Secure, so SQLite stores the whole base64 image text as an
        /// ordinary column.
        /// </summary>
        public string FullImageBase64 { get; set; }

        /// <summary>
        /// Installation specific device identifier
        /// </summary>
        [Secure(nameof(UUID))]
        public string UUID { get; set; }

        #region IBaseResult implementation

        /// <summary>
        /// These forward to BaseResult exactly as in the derived interpreted-result class, so both
        /// levels share one set of values.
        /// </summary>
        string IBaseResult.Id {
            get => base.Id; set => base.Id = value;
        }
        string IBaseResult.BatchName {
            get => base.BatchName; set => base.BatchName = value;
        }
        string IBaseResult.BatchID {
            get => base.BatchID; set => base.BatchID = value;
        }
        DateTime IBaseResult.Timestamp {
            get => base.Timestamp; set => base.Timestamp = value;
        }
        bool IBaseResult.IsPending {
            get => base.IsPending; set => base.IsPending = value;
        }
        List<string> IBaseResult.Barcode {
            get => base.Barcode; set => base.Barcode = value;
        }
        string IBaseResult.Operator {
            get => base.Operator; set => base.Operator = value;
        }
        string IBaseResult.StringLocation {
            get => base.StringLocation; set => base.StringLocation = value;
        }

        #endregion

    }

}
