/*
 * Exposes one shared loader whose EnsureLoaded registers AppCompatibilityPlugin with Soltenor on
 * the first call and returns immediately on later calls.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.AppCompatibility
{
    public class PluginLoader
         : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded;
        public void EnsureLoaded()
        {
            if (_loaded) return;

            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<AppCompatibilityPlugin>();
        }
    }
}
