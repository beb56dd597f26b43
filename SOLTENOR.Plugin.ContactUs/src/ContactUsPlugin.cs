/*
 * Plugin entry point; the attribute declares IMenuItem and IContactUsPageStart as its provided
 * contracts, and Load does nothing.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.ContactUs
{
    [SOLTENORCodeContractProvider(typeof(IMenuItem), typeof(IContactUsPageStart))]
    public class ContactUsPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public ContactUsPlugin()
        {
            
        }

        public void Load()
        {
            // Doing Nothing
        }
    }
}
