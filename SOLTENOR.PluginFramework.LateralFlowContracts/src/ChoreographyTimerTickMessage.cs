/*
 * Messenger message that reports a timer tick; the GenericTimerSpan it is built with can't be
 * replaced afterward, because the property has only a getter.
 */
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ChoreographyTimerTickMessage : SOLTENORMessage
    {
        public GenericTimerSpan CurrentTimerSpan { get; }

        public ChoreographyTimerTickMessage(object sender, GenericTimerSpan currentTimerSpan) : base(sender)
        {
            CurrentTimerSpan = currentTimerSpan;
        }
    }
}
