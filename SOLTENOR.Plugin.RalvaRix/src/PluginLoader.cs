/*
 * Registers RalvaRixPlugin with Soltenor at most once, through the MvvmCross plugin-loader
 * contract and the shared Instance.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;
using SOLTENOR.Plugin.RalvaRix;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.RalvaRix // Handled the same as MvvmCross plugins
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // Set before registering, so a repeated or re-entrant call returns early; if
            // registration throws, later calls do not retry.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<RalvaRixPlugin>();
        }
    }
}
