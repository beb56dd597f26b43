/*
 * Messenger message carrying a connectivity state; IsConnected is set once by the constructor and
 * cannot change afterwards.
 */
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class SOLTENORConnectionChangedMessage : SOLTENORMessage
    {
        public SOLTENORConnectionChangedMessage(object sender, bool isConnected) : base(sender)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
