using SOLTENOR.PluginFramework;
using JalmeTix.Imaging.Android;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Android.Content;
using MvvmCross.Platform.Plugins;
using Android.Graphics;

namespace SOLTENOR.Plugin.DALREBEXDetector.Droid
{
	/// <summary>
	/// Declares this plugin as the provider of the detector contract for EvrimexImage frames.
	/// </summary>
	[SOLTENORCodeContractProvider(typeof(IDetector<EvrimexImage>))]
	public class DALREBEXDetectorPlugin : SOLTENORPluginBase, IMvxPlugin
	{
		public DALREBEXDetectorPlugin ()
		{
			
		}

		/// <summary>
		/// Nothing to load here, since registration happens in PluginLoader.
		/// </summary>
		public void Load()
		{}

	} 

}
