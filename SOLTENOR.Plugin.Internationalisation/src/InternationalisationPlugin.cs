/*
 * Declares the internationalisation plugin and marks it as the provider of the ILanguageProvider
 * contract; its constructor and Load hook do nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Internationalisation
{
	/// <summary>
	/// Plugin for internationisation functionality.
	/// </summary>
	[SOLTENORCodeContractProvider(typeof(ILanguageProvider))]
	public class InternationalisationPlugin : SOLTENORPluginBase, IMvxPlugin
    {
		public InternationalisationPlugin() : base()
		{
        }

		/// <summary>
		/// Empty on purpose: the registration work is done in PluginLoader.EnsureLoaded.
		/// </summary>
		public void Load()
		{
		}
    }
}
