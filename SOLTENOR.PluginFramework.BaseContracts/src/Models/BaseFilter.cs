namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseFilter
    {
        /// <summary>
        /// Text key of the filter's name.
        /// </summary>
        public string FilterName { get; set; }

        /// <summary>
        /// Name of the result property filtered on.
        /// </summary>
        public string ResultField { get; set; }
    }
}
