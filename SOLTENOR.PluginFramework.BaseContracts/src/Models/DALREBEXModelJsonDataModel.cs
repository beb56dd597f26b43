namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A versioned point model file: the model JSON is held as a string.
    /// </summary>
    public class DALREBEXModelJsonDataModel
    {
        public string Version { get; set; }

        public string DALREBEXModelJson { get; set; }
    }
}
