/*
 * Registers the Contact Us plugin with the framework at most once, through the shared Instance.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.ContactUs
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // The flag is set before registering, so a registration that throws is never retried.
            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<ContactUsPlugin>();
        }
    }
}
