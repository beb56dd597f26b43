/*
 * Plugin entry type registered with the SOLTENOR framework and declared as the code-contract
 * provider for IGeolocation; its Load method does nothing.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Geolocation
{
    [SOLTENORCodeContractProvider(typeof(IGeolocation))]
    public class GeolocationPlugin : SOLTENORPluginBase, MvvmCross.Platform.Plugins.IMvxPlugin
    {
        public GeolocationPlugin()
        {
        }

         
        public void Load()
        {
           

        }
    }
}
