/*
 * Marks this MvvmCross plugin as the framework's provider of the IDeviceInformation contract; its
 * Load method has no work.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.DeviceInformation
{
    [SOLTENORCodeContractProvider(typeof(IDeviceInformation))]
    public class DeviceInformationPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
