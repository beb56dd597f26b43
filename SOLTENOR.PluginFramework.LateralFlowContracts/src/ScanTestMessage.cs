/*
 * Messenger message carrying a ScanAction set by the constructor; unlike the other messages here,
 * its property can still be set afterward.
 */
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ScanTestMessage : SOLTENORMessage
    {
        public ScanTestMessage(ScanAction scanAction, object sender):base(sender)
		{
			ScanAction = scanAction;
		}

        public ScanAction ScanAction { get; set; }
    }
}
