namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The parts spell the levels differently; names that mean the same level are one value:
    /// Debug = DEBUG; Info = INFO = Information = INFORMATION; Error = ERROR.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        DEBUG = Debug,
        Info,
        INFO = Info,
        Information = Info,
        INFORMATION = Info,
        Warning,
        Error,
        ERROR = Error
    }
}
