/*
 * Empty MvvmCross bootstrap action; its inherited Run ensures the PluginLoader from
 * SOLTENOR.Plugin.GartaRen.Droid is loaded during setup.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.Plugin.GartaRen.Droid;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using NorroLix.Core.Helpers;

namespace NorroLix.Droid
{
    public class ImageCapturePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
