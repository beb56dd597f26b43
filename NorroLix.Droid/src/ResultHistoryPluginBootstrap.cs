/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the ResultHistory
 * Basic plugin's PluginLoader is loaded.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResultHistory.Basic;
using Xamarin.Forms;
using NorroLix.Core.Helpers;
using NorroLix.Core.Settings;

namespace NorroLix.Droid
{
    public class ResultHistoryPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
