// Stand-in for Mono.Android's notifications: channels and notifications are kept and printed, as the device part
// that shows them.
using System.Collections.Generic;

namespace Android.App
{
    public enum NotificationImportance
    {
        Max = 5
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public sealed class Notification : Java.Lang.Object
    {
        internal string ChannelId { get; set; }

        internal string Title { get; set; }

        internal string Text { get; set; }

        internal bool AutoCancel { get; set; }

        internal int SmallIcon { get; set; }

        internal Android.Net.Uri Sound { get; set; }

        internal PendingIntent ContentIntent { get; set; }
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        internal string Id { get; }

        internal string Name { get; }

        internal NotificationImportance Importance { get; }

        internal bool Vibrates { get; private set; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableVibration(bool vibration)
        {
            Vibrates = vibration;
        }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        private readonly Dictionary<int, Notification> _shown = new Dictionary<int, Notification>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                // A channel created again under the same id replaces the stored one outright, so
                // its importance and vibration change too; Android only takes the new name and
                // description for a channel that already exists.
                _channels[channel.Id] = channel;
            }
        }

        /// <summary>Shows (prints) the notification, replacing one shown under the same id.</summary>
        public void Notify(int id, Notification notification)
        {
            lock (_shown)
            {
                _shown[id] = notification;
            }

            HostData.Report("Notification", $"#{id} [{notification.ChannelId}] {notification.Title}: {notification.Text}");
        }
    }
}
