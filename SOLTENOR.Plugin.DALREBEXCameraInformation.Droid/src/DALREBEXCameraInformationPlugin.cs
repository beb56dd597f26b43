/*
 * Plugin entry point that advertises the ICameraInformation contract through its attribute; its
 * constructor and the MvvmCross Load call do nothing themselves.
 */
namespace SOLTENOR.Plugin.DALREBEXCameraInformation.Droid
{
    [PluginFramework.SOLTENORCodeContractProviderAttribute(typeof(PluginFramework.LateralFlowContracts.ICameraInformation))]
    public class DALREBEXCameraInformationPlugin : PluginFramework.SOLTENORPluginBase, MvvmCross.Platform.Plugins.IMvxPlugin
    {
        public DALREBEXCameraInformationPlugin()
        {
        }

        public void Load()
        {
        }
    }
}
