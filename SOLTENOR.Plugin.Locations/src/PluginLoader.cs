/*
 * Singleton loader that registers LocationsPlugin with the plugin framework on the first
 * EnsureLoaded call; later calls return early.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Locations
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

            // The flag is set before registering, so a registration that throws is not tried
            // again.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<LocationsPlugin>();
        }
    }
}
