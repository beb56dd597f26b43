/*
 * Singleton IMvxPluginLoader; a flag makes EnsureLoaded register AboutPlugin with the framework
 * only on its first call.
 */
using SOLTENOR.PluginFramework;
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.About
{
    public class PluginLoader : IMvxPluginLoader
    {
        bool _loaded = false;
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (_loaded)
                return;
            // The flag is set before registering, so any repeat call returns early.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<AboutPlugin>();
        }
    }
}
