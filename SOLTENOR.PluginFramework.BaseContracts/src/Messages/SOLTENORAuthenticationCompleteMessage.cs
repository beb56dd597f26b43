/*
 * Messenger message carrying a sign-in outcome; Success is fixed when the message is built and
 * cannot change afterwards.
 */
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class SOLTENORAuthenticationCompleteMessage : SOLTENORMessage
    {
        public SOLTENORAuthenticationCompleteMessage(object sender, bool success) : base(sender)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
