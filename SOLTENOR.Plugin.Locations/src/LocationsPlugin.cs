/*
 * Plugin type whose attribute lists the four contracts it provides, including storage, download
 * and add-location. Load does no work.
 */
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Locations
{
    [SOLTENORCodeContractProvider(typeof(IGenericLocalStorage<BaseLocation>), typeof(INetworkTask), typeof(ILocationDownload), typeof(IAddLocations))]
    public class LocationsPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {

          }
    }
}
