using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Fields every result upload to the portal carries.
    /// </summary>
    public class PortalApiModel
    {
        public string Id { get; set; }

        public string UniqueId { get; set; }

        public DateTime Timestamp { get; set; }

        public bool IsPending { get; set; }

        public string Operator { get; set; }
    }
}
