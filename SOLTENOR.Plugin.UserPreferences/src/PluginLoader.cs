/*
 * Registers UserPreferencesPlugin with the plugin framework once, through the shared Instance.
 */
namespace SOLTENOR.Plugin.UserPreferences {
    public class PluginLoader: MvvmCross.Platform.Plugins.IMvxPluginLoader {
        private bool _loaded;

        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() {
            if (_loaded) {
                return;
            }

            // The flag is set before registering, so later calls return early.
            _loaded = true;
            PluginFramework.Soltenor.RegisterSOLTENORPlugin<UserPreferencesPlugin>();
        }
    }
}
