/*
 * Shape of a location reply: one "locations" JSON property holding the list of BaseLocation
 * records.
 */
using Newtonsoft.Json;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Collections.Generic;

namespace SOLTENOR.Plugin.Locations
{
    class LocationJsonModel
    {
        [JsonProperty("locations")]
        public List<BaseLocation> Locations { get; set; }
    }
}
