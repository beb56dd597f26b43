/*
 * Empty MvvmCross bootstrap action whose type argument names the MasterDetail plugin loader.
 */
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class MasterDetailBaseUIPluginBootstrap : MvxPluginBootstrapAction<SOLTENOR.Plugin.BaseUI.MasterDetail.PluginLoader>
    {
    }
}
