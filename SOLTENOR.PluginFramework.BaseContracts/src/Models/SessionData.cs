using System;
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class SessionData
    {
        /// <summary>
        /// Client parameters ("ClientIDKey", "ClientSecretKey", "HeaderKey", ...); they outlive KillSession.
        /// </summary>
        public Dictionary<string, string> AuthorisationParameters { get; set; } = new Dictionary<string, string>();

        public string SessionToken { get; set; }

        public string RefreshToken { get; set; }

        public string Username { get; set; }

        public DateTime ExpiryDate { get; set; }

        public bool IsThirdPartySession { get; set; }

        public bool BioReAuthorisationEnabled { get; set; }

        public bool CameraCheckPerformed { get; set; }

        /// <summary>
        /// InactiveSession without a token (never signed in, or killed); VALID until ExpiryDate
        /// (local time, as the token reply sets it), LAPSED from then on.
        /// </summary>
        public SessionStatus Valid
        {
            get
            {
                if (string.IsNullOrEmpty(SessionToken))
                {
                    return SessionStatus.InactiveSession;
                }

                return DateTime.Now < ExpiryDate ? SessionStatus.VALID : SessionStatus.LAPSED;
            }
        }

        /// <summary>
        /// Drops the signed-in state; the client parameters stay for the next sign-in.
        /// </summary>
        public void KillSession()
        {
            SessionToken = null;
            RefreshToken = null;
            Username = null;
            ExpiryDate = default(DateTime);
            IsThirdPartySession = false;
            BioReAuthorisationEnabled = false;
            CameraCheckPerformed = false;
        }
    }
}
