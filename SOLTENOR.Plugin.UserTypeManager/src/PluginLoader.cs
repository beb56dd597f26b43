using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.UserTypeManager
{
    /// <summary>
    /// Plugin loader.
    /// </summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// Standard Singleton Loader
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        /// <summary>
        /// Registers the plugin the first time it is called
        /// </summary>
        public void EnsureLoaded()
        {
            // The flag makes repeated calls harmless, so the plugin is registered at most once;
            // the check and set are not locked against concurrent callers.
            if (_loaded) 
            {
                return;
            }

            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<UserTypeManagerPlugin>();
        }
    }
}
