namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Parsed by name from Xamarin.Essentials.NetworkAccess, so it has each of its names.
    /// </summary>
    public enum SOLTENORNetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }
}
