/*
 * MvvmCross bootstrap action that loads the camera information plug-in through its PluginLoader.
 */
using MvvmCross.Platform.Plugins;

namespace NorroLix.Droid
{
    public class CameraInformationPluginBootstrap : MvxPluginBootstrapAction<SOLTENOR.Plugin.DALREBEXCameraInformation.Droid.PluginLoader>
    {
    }
}
