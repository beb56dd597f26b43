// Stand-in for Xamarin.Essentials.Connectivity: the network state comes from settings, env var
// NORROLIX_NETWORK (a NetworkAccess name, default Internet) and NORROLIX_CONNECTION_PROFILES
// (comma-separated ConnectionProfile names, default WiFi while there is any access). A change of
// the settings while handlers are attached raises ConnectivityChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        private static readonly object _lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;
        private static Timer _watch;
        private static string _lastState;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("NORROLIX_NETWORK");
                // A value that names no NetworkAccess member makes Enum.Parse throw here, a
                // failure the real property, which reads the platform, does not have.
                return string.IsNullOrWhiteSpace(setting)
                    ? NetworkAccess.Internet
                    : (NetworkAccess)Enum.Parse(typeof(NetworkAccess), setting.Trim(), true);
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("NORROLIX_CONNECTION_PROFILES");
                if (setting == null)
                {
                    var access = NetworkAccess;
                    return access == NetworkAccess.None || access == NetworkAccess.Unknown
                        ? new ConnectionProfile[0]
                        : new[] { ConnectionProfile.WiFi };
                }
                return setting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(name => (ConnectionProfile)Enum.Parse(typeof(ConnectionProfile), name, true))
                    .ToList();
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (_lock)
                {
                    if (_changed == null)
                    {
                        _lastState = State();
                        // Changes are found by polling the environment variables once a second on
                        // a timer, so an event can come up to a second late; Xamarin.Essentials
                        // instead raises it from the platform's network-change callbacks.
                        _watch = new Timer(_ => Check(), null, 1000, 1000);
                    }
                    _changed += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _changed -= value;
                    if (_changed == null)
                    {
                        _watch?.Dispose();
                        _watch = null;
                    }
                }
            }
        }

        private static string State()
        {
            return NetworkAccess + ":" + string.Join(",", ConnectionProfiles);
        }

        private static void Check()
        {
            EventHandler<ConnectivityChangedEventArgs> handlers;
            lock (_lock)
            {
                var state = State();
                if (state == _lastState)
                {
                    return;
                }
                _lastState = state;
                handlers = _changed;
            }
            handlers?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }
}
