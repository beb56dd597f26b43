/*
 * Singleton loader that registers GeolocationPlugin with the SOLTENOR framework; the _loaded flag
 * makes repeated EnsureLoaded calls return without registering again.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Geolocation
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded = false;
        public void EnsureLoaded()
        {
            if (_loaded) return;
            _loaded = true;
             Soltenor.RegisterSOLTENORPlugin<GeolocationPlugin>();
        }
    }
}
