/*
 * Registers BaseUIPlugin once through the shared Instance; the _loaded flag makes later
 * EnsureLoaded calls do nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
    public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();

		bool _loaded;

		public void EnsureLoaded()
		{
			if (_loaded)
				return;
			_loaded = true;

			Soltenor.RegisterSOLTENORPlugin<BaseUIPlugin>();
		}
	}
}
