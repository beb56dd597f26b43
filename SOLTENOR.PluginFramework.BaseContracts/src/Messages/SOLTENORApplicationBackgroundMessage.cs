using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Sent when the app goes to the background.
    /// </summary>
    public class SOLTENORApplicationBackgroundMessage : SOLTENORMessage
    {
        public SOLTENORApplicationBackgroundMessage(object sender) : base(sender)
        {
        }
    }
}
