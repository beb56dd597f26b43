/*
 * The downloaded result payload, holding a status, a result id and the result items, which are
 * read from the JSON key "data" into the results list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class DownloadModel
    {
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("result_id")]
        public int result_id { get; set; }
        [JsonProperty("data")]
        public List<DetailedResult> results { get; set; }
    }
}
