/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the ResourceProxy
 * PluginLoader is loaded.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResourceProxy;
using NorroLix.Core.Helpers;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class ResourceProxyPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
