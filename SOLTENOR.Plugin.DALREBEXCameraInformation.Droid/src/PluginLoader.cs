/*
 * Singleton loader that registers the camera-information plugin with the plugin framework on the
 * first EnsureLoaded call; later calls return at once.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
namespace SOLTENOR.Plugin.DALREBEXCameraInformation.Droid
{
	public class PluginLoader : IMvxPluginLoader
    {
		public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded;
        public void EnsureLoaded()
        {
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<DALREBEXCameraInformationPlugin>();
        }
    }
}
