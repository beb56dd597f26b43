/*
 * Describes a test batch that is read from JSON through the JsonProperty names and stored in
 * SQLite, with a StandardCurve of four coefficients keyed a to d. Members marked Ignore are not
 * stored as columns; StandardCurveJson, ThresholdsJSON and ClineThresholdsJSON hold the stored
 * text. Two members are computed on each read: InterpConfig parses InterpConfigJson, and
 * IsValidBatch checks the expiry date and the active flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class BaseBatch
    {

        public BaseBatch()
        {

        }

        /// <summary>
        /// SQLite assigns this row key on insert; it is separate from UniqueId, which comes from
        /// the JSON.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }


        [JsonProperty("unique_id")]
        public string UniqueId { get; set; }

        [JsonProperty("lot_no")]
        public string BatchNumber { get; set; }

        [JsonProperty("expires")]
        public DateTime ExpirationDate { get; set; }

        [JsonProperty("valid_from")]
        public DateTime CreationDate { get; set; }

        [JsonProperty("TestType")]
        public string TestType { get; set; }

        /// <summary>
        /// The "strips" data is kept as raw text, and InterpConfig parses it later; LoadConfig
        /// expects an object that holds a "strips" array.
        /// </summary>
        [JsonProperty("strips")]
        public string InterpConfigJson { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("curve_type")]
        public int? CurveType { get; set; }

        [JsonProperty("curve_type_display")]
        public string CurveTypeDisplay { get; set; }

        [JsonProperty("result_display")]
        public string ResultDisplay { get; set; }

        /// <summary>
        /// Ignored by SQLite, so only StandardCurveJson survives a save and reload; nothing here
        /// converts between the two.
        /// </summary>
        [Ignore]
        [JsonProperty("parameters")]
        public StandardCurve StandardCurve { get; set; }

        public string StandardCurveJson { get; set; }

        public string ThresholdsJSON { get; set; }
        public string ClineThresholdsJSON { get; set; } 
        [Ignore]
        [JsonIgnore]
        public InterpreterConfiguration InterpConfig
        {
            get
            {

                // Each read builds a new configuration and parses the JSON again, so changes made
                // to the returned object are not kept, and malformed text throws here.
                var interpConfig = new InterpreterConfiguration();
                interpConfig.LoadConfig(InterpConfigJson);
                return interpConfig;
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool IsValidBatch
        {
            get
            {
                var result = true;

                // Uses the local clock with a strict comparison, so a batch whose expiry equals
                // now is still valid, and an inactive batch is invalid whatever its date.
                if (ExpirationDate < DateTime.Now || !IsActive) { result = false; }

                return result;
            }
        }

        [Ignore]
        [JsonIgnore]
        public List<float> Thresholds { get; set; }
        [Ignore]
        [JsonIgnore]
        public List<float?> CLineThresholds { get; set; } // must be nullable List to identify batches that do not include these settings

    }

    /// <summary>
    /// Four curve coefficients, mapped from the JSON keys a, b, c and d.
    /// </summary>
    public class StandardCurve
    {
        [JsonProperty("a")]
        public double paramA { get; set; }

        [JsonProperty("b")]
        public double paramB { get; set; }

        [JsonProperty("c")]
        public double paramC { get; set; }

        [JsonProperty("d")]
        public double paramD { get; set; }
    }
}
