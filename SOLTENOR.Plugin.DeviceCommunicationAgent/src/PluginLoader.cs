/*
 * MvvmCross loader that registers the device communication plugin with the Soltenor framework
 * through one shared static instance, at most once.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.DeviceCommunicationAgent
{
    public class PluginLoader : IMvxPluginLoader
    {

        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // The flag is set before registering, so a later EnsureLoaded returns immediately even
            // if registration threw.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<DeviceCommunicationAgentPlugin>();
        }
    }
}
