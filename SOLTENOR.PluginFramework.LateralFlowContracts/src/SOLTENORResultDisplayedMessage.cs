/*
 * Messenger message with no data of its own; the constructor only passes the sender to the
 * SOLTENORMessage base.
 */
using System;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class SOLTENORResultDisplayedMessage : SOLTENORMessage
    {
        public SOLTENORResultDisplayedMessage(Object sender) : base(sender)
        {
        }
    }
}
