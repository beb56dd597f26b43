/*
 * Plugin entry type that declares it supplies the IUserLoginPage and IMenuItem contracts; Load
 * does nothing.
 */
using SOLTENOR.PluginFramework;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Login.Standard
{
    [SOLTENORCodeContractProvider(typeof(IUserLoginPage), typeof(IMenuItem))]
    public class LoginStandardPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
