/*
 * Shared singleton loader that registers APIToolsPlugin with the framework; the _loaded flag turns
 * every EnsureLoaded call after the first into a no-op.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.APITools
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded = false;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<APIToolsPlugin>();
        }
    }
}
