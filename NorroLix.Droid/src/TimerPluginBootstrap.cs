/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the Timer
 * PluginLoader is loaded.
 */
using NorroLix.Core.Helpers;

using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.Plugin.Timer;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class TimerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
