/*
 * The attribute declares that this plugin provides IMenuItem and IUserAccountPageStart; Load has
 * nothing to do.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.UserAccount
{
    [SOLTENORCodeContractProvider(typeof(IMenuItem), typeof(IUserAccountPageStart))]
    public class UserAccountPlugin
        : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
