/*
 * Plugin type the loader registers, attributed as provider of IResourceProxy; Load does nothing.
 */
namespace SOLTENOR.Plugin.ResourceProxy
{
	using MvvmCross.Platform.Plugins;

	using SOLTENOR.PluginFramework;
	using SOLTENOR.PluginFramework.BaseContracts;

	[SOLTENORCodeContractProvider(typeof(IResourceProxy))]
	public class ResourceProxyPlugin : SOLTENORPluginBase, IMvxPlugin
	{
		public void Load()
		{
		}
	}
}
