/*
 * Messenger message that carries a navigation state, a message id and an interpreted test result,
 * all set from the constructor arguments.
 */
using System;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ChoreographyMessage : SOLTENORMessage
    {
        public NavigationState NavigationState { get; set; }
        public Guid MessageID { get; set; }
        public LateralFlowTestInterpretedResult Model { get; set; }

        /// <summary>
        /// The sender goes to the SOLTENORMessage base, and the other three values are stored as
        /// given, with no null checks.
        /// </summary>
        public ChoreographyMessage(object sender, NavigationState navigationState, Guid messageID, LateralFlowTestInterpretedResult model) : base(sender)
        {
            NavigationState = navigationState;
            MessageID = messageID;
            Model = model;
        }
    }
}
