/*
 * A shared loader whose EnsureLoaded registers the PanelDashboard plugin with Soltenor once; later
 * calls return at the flag check.
 */
using SOLTENOR.PluginFramework;
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // The flag is set before registering, so if registration throws, later calls still
            // skip it.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<PanelDashboard>();
        }
    }
}
