namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A versioned classifier file: the classifier JSON is held as a string.
    /// </summary>
    public class ClassifierJsonDataModel
    {
        public string Version { get; set; }

        public string ClassifierJson { get; set; }
    }
}
