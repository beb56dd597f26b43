using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Eula
{
    /// <summary>
    /// The PluginLoader takes care of loading this plugin into memory.
    /// </summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        /// <summary>
        /// The loader is guarded so that repeated calls register the plugin only once. The flag
        /// isn't thread-safe.
        /// </summary>
        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<EulaPlugin>();

        }
    }
}
