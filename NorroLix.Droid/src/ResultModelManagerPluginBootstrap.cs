/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the
 * ResultModelManager PluginLoader is loaded.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResultModelManager;
using Xamarin.Forms;
using NorroLix.Core.Helpers;

namespace NorroLix.Droid
{
    public class ResultModelManagerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
