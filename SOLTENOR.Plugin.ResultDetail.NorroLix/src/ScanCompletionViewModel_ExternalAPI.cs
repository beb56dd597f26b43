/*
 * JSON shapes for the response of the result upload: a list of results, each with links whose
 * norrolix_data entry is the URL the completion page polls for answers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    internal class APIEndpoint
    {
        [JsonProperty("results")]
        public List<ResultsWrapper> Results { get; set; }

    }

    internal class ResultsWrapper 
    {
        [JsonProperty("links")]
        public EndPointLinks Links { get; set; }
    }

    internal class EndPointLinks
    {
        [JsonProperty("norrolix_data")]
        public string NorrolixDataUrl { get; set; }

        [JsonProperty("self")]
        public string ResultLink { get; set; }
    }
}
