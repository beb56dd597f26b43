/*
 * Messenger message saying whether the scan button should be enabled; Enabled is fixed when the
 * message is built.
 */
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class SOLTENORIsScanButtonEnabledMessage : SOLTENORMessage
    {
        public SOLTENORIsScanButtonEnabledMessage(object sender, bool enabled) : base(sender)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }
}
