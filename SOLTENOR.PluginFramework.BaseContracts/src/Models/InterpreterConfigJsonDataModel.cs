namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A versioned interpreter configuration file: the configuration JSON is held as a string.
    /// </summary>
    public class InterpreterConfigJsonDataModel
    {
        public string Version { get; set; }

        public string InterpreterConfigJson { get; set; }
    }
}
