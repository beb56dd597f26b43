namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseSort
    {
        /// <summary>
        /// Text key of the sort's name.
        /// </summary>
        public string SortName { get; set; }

        /// <summary>
        /// Name of the property sorted on, in the class ClassType names.
        /// </summary>
        public string ResultField { get; set; }

        /// <summary>
        /// "ASC" or "DSC".
        /// </summary>
        public string Order { get; set; }

        public string ClassType { get; set; }
    }
}
