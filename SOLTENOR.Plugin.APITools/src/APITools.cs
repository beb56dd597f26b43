/*
 * Wraps Xamarin.Essentials Connectivity and republishes each connectivity change as a
 * SOLTENORConnectionChangedMessage through the resolved messenger. The constructor attaches the
 * change handler, then subscribes to application background and foreground messages that detach
 * and reattach it. The handler reads IsConnected, which comes from NetworkStatus, which converts
 * NetworkAccess to the framework enum by member name.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using SOLTENORMessenger = SOLTENOR.PluginFramework.Soltenor;

namespace SOLTENOR.Plugin.APITools
{
    public class APITools : IAPITools
    {
        Messenger.SOLTENORSubscriptionToken _backgroundToken;

        Messenger.SOLTENORSubscriptionToken _foregroundToken;

        public APITools()
        {
            // The handler is attached right away, so constructing the object alone starts
            // publishing connection messages.
            SetUpListener();

            // Going to the background detaches the handler, so no connection messages are
            // published until a foreground message reattaches it.
            _backgroundToken = SOLTENORMessenger.Resolve<Messenger.INDXMessenger>().Subscribe<SOLTENORApplicationBackgroundMessage>(obj =>
            {
                RemoveListener();
            });

            _foregroundToken = SOLTENORMessenger.Resolve<Messenger.INDXMessenger>().Subscribe<SOLTENORApplicationForegroundMessage>(obj =>
            {
                // C# events accept the same handler more than once and each -= removes one copy,
                // so attachments stay single only while background and foreground messages
                // alternate.
                SetUpListener();
            });
        }

        private void RemoveListener()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        private void SetUpListener()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The value is read from IsConnected at event time rather than taken from e.
            SOLTENORMessenger.Resolve<Messenger.INDXMessenger>().Publish(new SOLTENORConnectionChangedMessage(this, IsConnected));
        }

        public List<SOLTENORConnectionProfile> ConnectionProfile
        {
            get
            {
                // A new list is built on every get, so changing it does not affect later reads.
                var profiles = new List<SOLTENORConnectionProfile>();

                var connectionProfiles = Connectivity.ConnectionProfiles;

                foreach (var item in connectionProfiles)
                {
                    // Enum.Parse maps by member name, so each Xamarin.Essentials ConnectionProfile
                    // name must also exist in SOLTENORConnectionProfile or this throws
                    // ArgumentException.
                    SOLTENORConnectionProfile profile = (SOLTENORConnectionProfile)Enum.Parse(typeof(SOLTENORConnectionProfile), item.ToString());
                    profiles.Add(profile);
                }

                return profiles;
            }
        }

        public SOLTENORNetworkAccess NetworkStatus
        {
            get
            {
                // Parsed by name, so SOLTENORNetworkAccess must define every NetworkAccess member
                // name.
                return (SOLTENORNetworkAccess)Enum.Parse(typeof(SOLTENORNetworkAccess), Connectivity.NetworkAccess.ToString());
            }
        }

        public bool IsConnected
        {
            get
            {
                // Only Internet counts as connected; for example, Local parses to
                // SOLTENORNetworkAccess.Local and returns false.
                if (NetworkStatus == SOLTENORNetworkAccess.Internet)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
