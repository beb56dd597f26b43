namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Parsed by name from Xamarin.Essentials.ConnectionProfile, so it has each of its names.
    /// </summary>
    public enum SOLTENORConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }
}
