using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class SOLTENORPhotoReturnedMessage : SOLTENORMessage
    {
        public SOLTENORPhotoReturnedMessage(object sender, string photo) : base(sender)
        {
            Photo = photo;
        }

        /// <summary>
        /// The photo as base64 PNG; empty while it is being decoded.
        /// </summary>
        public string Photo { get; }
    }
}
