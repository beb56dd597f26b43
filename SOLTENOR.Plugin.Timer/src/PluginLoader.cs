/*
 * Registers the timer plugin with the SOLTENOR framework through one shared instance; the _loaded
 * flag turns every EnsureLoaded call after the first into a no-op.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Timer
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
            {
                return;
            }

            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<TimerPlugin>();
        }
    }
}
