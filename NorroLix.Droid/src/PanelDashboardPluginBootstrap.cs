/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the FourPanel
 * Dashboard plugin's PluginLoader is loaded.
 */
using Android.Content;
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.Plugin.Dashboard.FourPanel;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using NorroLix.Core.Helpers;

namespace NorroLix.Droid
{
    public class PanelDashboardPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
