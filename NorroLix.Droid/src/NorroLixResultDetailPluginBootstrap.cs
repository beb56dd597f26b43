/*
 * Empty MvvmCross bootstrap action; its inherited Run has the NorroLix ResultDetail PluginLoader
 * loaded during setup.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResultDetail.NorroLix;

namespace NorroLix.Droid
{
    public class NorroLixResultDetailPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
