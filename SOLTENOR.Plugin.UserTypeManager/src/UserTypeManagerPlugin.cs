using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.UserTypeManager
{
    /// <summary>
    /// User type manager plugin.
    /// </summary>
    /// \cond
    [SOLTENORCodeContractProvider(typeof(IUserTypeManager), typeof(IUserDataDownload), typeof(INetworkTask))]
    public class UserTypeManagerPlugin
        : SOLTENORPluginBase,
        IMvxPlugin
    {
        /// <summary>
        /// Load this instance.
        /// </summary>
        public void Load()
        {
        }
    }
    /// \endcond
}
