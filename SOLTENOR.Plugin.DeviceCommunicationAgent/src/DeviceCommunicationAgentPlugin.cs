/*
 * Plugin entry type the framework registers. The attribute ties it to the
 * IDeviceCommunicationAgent contract, while its constructor and MvvmCross Load do nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.DeviceCommunicationAgent
{
    [SOLTENORCodeContractProvider(typeof(IDeviceCommunicationAgent))]
    public class DeviceCommunicationAgentPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public DeviceCommunicationAgentPlugin()
        {
        }

        public void Load()
        {
        }
    }
}
