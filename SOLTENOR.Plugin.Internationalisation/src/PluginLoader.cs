/*
 * Registers the internationalisation services through the shared Instance: EnsureLoaded maps
 * ILanguageProvider to a LanguageProvider singleton factory and registers
 * InternationalisationPlugin.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Internationalisation
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

		private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
            {
				// Ensure once only.
                return;
            }

            // The flag is set before registering, so any later call returns early and nothing is
            // registered twice.
            _loaded = true;
			// Wire-up required interfaces.
			Soltenor.RegisterSingleton<ILanguageProvider>(() => new LanguageProvider());

			Soltenor.RegisterSOLTENORPlugin<InternationalisationPlugin>();
        }
    }
}
