using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Sent when the app comes to the foreground.
    /// </summary>
    public class SOLTENORApplicationForegroundMessage : SOLTENORMessage
    {
        public SOLTENORApplicationForegroundMessage(object sender) : base(sender)
        {
        }
    }
}
