/*
 * Gives one shared loader whose EnsureLoaded registers BuildInformationPlugin with the plugin
 * framework at most once.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.BuildInformation
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        /// <summary>
        /// Instance accessor
        /// </summary>
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded = false;

        /// <summary>
        /// Registers the plugin once
        /// </summary>
        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // The flag is set before registering, so a later call returns early even if that
            // registration threw.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<BuildInformationPlugin>();
        }
    }
}
