namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A site: a row of the local BaseLocation table and an item of the locations JSON.
    /// </summary>
    public class BaseLocation
    {
        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public string Description { get; set; }
    }
}
