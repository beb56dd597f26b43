/*
 * One result item read from JSON under the keys title, summary, content and parameter, shown as a
 * row on the summary list and opened in the detail page.
 */
using Newtonsoft.Json;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class DetailedResult
    {
        [JsonProperty("title")]
        public string Title{ get; set;}
        [JsonProperty("summary")]
        public string Summary { get; set;}
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("parameter")]
        public double Parameter { get; set; }        
    }
}
