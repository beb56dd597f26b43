/*
 * Registers the key-store plugin, which declares IKeyStore as its contract, with the plugin
 * framework when MvvmCross loads it.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.KeyStore.Droid
{
	[SOLTENORCodeContractProvider(typeof(IKeyStore))]
	public class KeyStorePlugin : SOLTENORPluginBase, IMvxPlugin
	{
		public KeyStorePlugin() { }

		public void Load() { }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            // Because the flag is set here, repeated EnsureLoaded calls register the plugin only
            // once.
            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<KeyStorePlugin>();
        }
    }
}
