using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Sent when the side menu opens or closes.
    /// </summary>
    public class SOLTENORIsPresentedChangedMessage : SOLTENORMessage
    {
        public SOLTENORIsPresentedChangedMessage(object sender, bool isPresented) : base(sender)
        {
            Appearing = isPresented;
        }

        /// <summary>
        /// True when the menu is now shown.
        /// </summary>
        public bool Appearing { get; }
    }
}
