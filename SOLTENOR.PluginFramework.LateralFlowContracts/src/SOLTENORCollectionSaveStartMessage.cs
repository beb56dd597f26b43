/*
 * Messenger message with no payload; subscribers receive only the sender, which is passed to the
 * SOLTENORMessage base.
 */
using System;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class SOLTENORCollectionSaveStartMessage : SOLTENORMessage
    {
		public SOLTENORCollectionSaveStartMessage(Object sender) : base(sender)
        {
        }
    }
}
