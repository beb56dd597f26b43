/*
 * Shared loader that registers AuthenticationRemotePlugin with the framework; the _loaded flag
 * makes every call after the first return early.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Authentication.Remote
{
	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();
		
		bool _loaded;

		public void EnsureLoaded()
		{
			if (_loaded) return;

			_loaded = true;
			
			Soltenor.RegisterSOLTENORPlugin<AuthenticationRemotePlugin>();
		}
	}
}
