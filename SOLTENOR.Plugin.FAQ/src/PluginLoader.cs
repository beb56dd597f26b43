/*
 * Registers FAQPlugin with the framework once through the shared Instance; later EnsureLoaded
 * calls return early.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.FAQ
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        bool _loaded = false;
        public static readonly PluginLoader Instance = new PluginLoader();
        public void EnsureLoaded()
        {
            if (_loaded) return;

            // The flag is set before registering, so a registration that throws is not retried.
            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<FAQPlugin>();
        }
	}
}
