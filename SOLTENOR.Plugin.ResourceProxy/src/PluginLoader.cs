/*
 * Registers the resource proxy plugin with Soltenor once, through one shared loader instance.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.ResourceProxy
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
		bool _loaded;
        public void EnsureLoaded()
		{
			if (_loaded)
				return;

			// Set before registering, so later calls return early.
			_loaded = true;
			Soltenor.RegisterSOLTENORPlugin<ResourceProxyPlugin>();
        }
    }
}
