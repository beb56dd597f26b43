namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// State of one strip during a scan. The analysis agent (SOLTENOR.Plugin.DALREBEXAnalyserAgent.Droid) sets None, Faulty and Unknown;
    /// the overlay (SOLTENOR.Plugin.DALREBEXDetector.Droid) resets to StripCheck and draws AbortTest and StripDone. Names that are one:
    /// Faulty = AbortTest (the strip's last frame failed its checks: danger icon);
    /// Unknown = StripDone (the strip has all its frames: done icon).
    /// </summary>
    public enum FaultyStrip
    {
        None = 0,
        StripCheck = 1,
        Faulty = 2,
        AbortTest = Faulty,
        Unknown = 3,
        StripDone = Unknown
    }
}
