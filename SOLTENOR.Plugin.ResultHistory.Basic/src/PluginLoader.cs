/*
 * Registers ResultHistoryPlugin with Soltenor through the shared Instance. The _loaded flag makes
 * every later EnsureLoaded call return without registering again.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    public class PluginLoader : IMvxPluginLoader
    {
        private bool _loaded;

        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (_loaded == true)
                return;

            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<ResultHistoryPlugin>();
        }
    }
}
