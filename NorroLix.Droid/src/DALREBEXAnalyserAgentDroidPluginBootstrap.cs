/*
 * Empty MvvmCross bootstrap action; its inherited Run has the DALREBEXAnalyserAgent Droid
 * PluginLoader loaded during setup.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class DALREBEXAnalyserAgentDroidPluginBootstrap : MvxPluginBootstrapAction<SOLTENOR.Plugin.DALREBEXAnalyserAgent.Droid.PluginLoader>
    {
    }
}
