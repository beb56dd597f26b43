/*
 * Data holder for a test batch: its ID and number, expiry and creation dates, test type, strips,
 * curve settings and named numeric parameters.
 */
using System;
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class BatchesDTO
    {
        public String ID { get; set; }
        public string Batch_Number { get; set; }
        public DateTime Expiration_Date { get; set; }
        public DateTime Creation_Date { get; set; }
        public string TestType { get; set; }
        public string strips { get; set; }
        public bool? is_active { get; set; }
        public int? curve_type { get; set; }
        public string curve_type_display { get; set; }
        /// <summary>
        /// A list of pairs rather than a dictionary, so a repeated parameter name is kept, not
        /// rejected.
        /// </summary>
        public List<KeyValuePair<string, double>> parameters { get; set; }
    }
}
