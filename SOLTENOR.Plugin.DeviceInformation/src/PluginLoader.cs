/*
 * A singleton MvvmCross loader that registers DeviceInformationPlugin with the framework; the
 * _loaded flag makes repeated EnsureLoaded calls register it only once.
 */
using SOLTENOR.PluginFramework;
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.DeviceInformation
{
    public class PluginLoader
    : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded = false;
        public void EnsureLoaded()
        {
            if (_loaded)
                return;
            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<DeviceInformationPlugin>();
        }
    }
}
