/*
 * Registers the image capture plugin with the SOLTENOR framework through a singleton MvvmCross
 * plugin loader. EnsureLoaded registers the plugin only on its first call. ImageCapturePlugin does
 * nothing on Load and carries the attribute naming the IImageCapture contract.
 */
using MvvmCross.Platform.Plugins;
using Java.Lang;
using JalmeTix.Imaging.Android;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.GartaRen.Droid
{
	[SOLTENORCodeContractProvider(typeof(IImageCapture<EvrimexImage>))]
	public class ImageCapturePlugin : SOLTENORPluginBase, IMvxPlugin
	{
		public ImageCapturePlugin()
		{
		}

		public void Load()
		{
		}
	}

	public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

		private bool _loaded;

		public void EnsureLoaded()
        {
			if (_loaded)
				return;

			_loaded = true;
			Soltenor.RegisterSOLTENORPlugin<ImageCapturePlugin>();
		}
     }
}
