using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Text;

using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Schedules local notifications through AlarmManager and shows them from a nested receiver;
    /// each one is tracked by a Guid returned to the caller and an int id shared by the
    /// PendingIntent and the displayed notification.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private const string IdKey = "N_ID";
        private const string TitleKey = "N_TITLE";
        private const string MessageKey = "N_MESSAGE";
        private const string GuidKey = "N_GUID";

        /// <summary>
        /// Static so that the receiver and every service instance see the same Guid-to-id map; it
        /// lives only in process memory, so entries are lost if the process dies.
        /// </summary>
        private static readonly Dictionary<Guid, int> NotificationsDictionary = new Dictionary<Guid, int>();
        /// <summary>
        /// Static because the nested receiver is created by Android, not by this class, and reads
        /// the resource proxy through this field; the receiver resolves it itself when no
        /// NotificationService has been constructed in the process.
        /// </summary>
        private static IResourceProxy _resourceProxy;
        private AlarmManager _manager;

        public NotificationService()
        {
            _resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
        }

        public AlarmManager Manager
        {
            get
            {
                return _manager ?? (_manager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService));
            }
        }

        /// <summary>
        /// Returns the smallest positive id not in use, so ids are reused once a notification has
        /// fired. With ids 1, 2 and 4 in use this returns 3.
        /// </summary>
        private int GetNextKeyId()
        {
            var values = NotificationsDictionary.Values;
            return Enumerable.Range(1, int.MaxValue).Except(values).First();
        }

        public Guid ScheduleNotification(string notificationTitle, string notificationMessage, TimeSpan delay)
        {
            // create a guid to track the notification
            var GUID = Guid.NewGuid();

            // build the notification intent
            Intent intent = new Intent(Android.App.Application.Context, typeof(NotificationReceiver));

            //get a keyid for the dictionary, this is used to keep track of the notification in the manager
            int keyId = GetNextKeyId();

            // keep track of this notification in the dictionary with its guid, and keyid
            NotificationsDictionary.Add(GUID, keyId);

            // put the extras in the intent
            Bundle notificationExtras = new Bundle();
            // The receiver reads these extras back with the same keys, so the key constants and
            // the extras must stay in step.
            notificationExtras.PutString(TitleKey, notificationTitle);
            notificationExtras.PutString(MessageKey, notificationMessage);
            notificationExtras.PutString(GuidKey, GUID.ToString());
            notificationExtras.PutInt(IdKey, keyId);
            intent.PutExtras(notificationExtras);

            // get the broadcast from the intent
            var pendingintent = PendingIntent.GetBroadcast(Android.App.Application.Context, keyId, intent, PendingIntentFlags.UpdateCurrent);

            // set alarm on android.app.AlarmManager
            Manager.SetExact(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + (long)delay.TotalMilliseconds, pendingintent);

            // Callers pass this Guid to CancelNotification; an unknown Guid is only logged.
            return GUID;
        }

        public void CancelNotification(Guid notificationGuid)
        {
            this.InternalCancelNotification(notificationGuid);
        }

        public void CancelNotifications(IEnumerable<Guid> notifications)
        {
            foreach (Guid notificationGuid in notifications) this.InternalCancelNotification(notificationGuid);
        }

        private void InternalCancelNotification(Guid notificationGuid)
        {
            // A Guid is found here only until its notification fires, because the receiver removes
            // it after display.
            int notificationId;
            if (NotificationsDictionary.TryGetValue(notificationGuid, out notificationId))
            {
                // re-register the intent and cancel it
                Intent intent = new Intent(Android.App.Application.Context, typeof(NotificationReceiver));
                // This matches the scheduled PendingIntent because it uses the same request code
                // and component; extras do not count toward PendingIntent equality.
                var scheduledNotification = PendingIntent.GetBroadcast(Android.App.Application.Context, notificationId, intent, PendingIntentFlags.UpdateCurrent);

                // The dictionary entry is kept, so the id stays reserved after cancelling.
                Manager.Cancel(scheduledNotification);
                return;
            }
            var logger = Soltenor.Resolve<ILoggerService>();
            logger.LogAndPrint(LogLevel.Trace, $"No notification to cancel for Guid: {notificationGuid}");
        }

        /// <summary>
        /// Runs when the alarm fires and builds the notification from the intent extras.
        /// </summary>
        [BroadcastReceiver(Enabled = true)]
        private class NotificationReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {

                //get the notification channel id
                _resourceProxy = _resourceProxy ?? Soltenor.ResolveFirst<IResourceProxy>();
                var channelId = _resourceProxy.GetResource<string>("AndroidNotificationChannel", "DefaultChannelID");


                // get the notification manager
                NotificationManager manager = (NotificationManager)context.GetSystemService(Context.NotificationService);

                // Channels exist only on API 26+; creating a channel that already exists again is
                // allowed, so this runs on every receive.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // create a notification channel (API 26+)
                    var channel = new NotificationChannel(channelId, Soltenor.ResolveFirst<ILanguageProvider>().GetText("ANDROID_NOTIFICATION_CHANNEL_NAME"), NotificationImportance.Max);

                    // configure the notification channel
                    channel.EnableVibration(true);
                    channel.LockscreenVisibility = NotificationVisibility.Public;

                    // register the notification channel
                    manager.CreateNotificationChannel(channel);
                }

                // build the intent we will launch if the title is clicked
                Intent i = new Intent(context, typeof(MvxNavigationActivity));

                // The notification id doubles as the request code, so each notification keeps its
                // own tap intent under UpdateCurrent.
                var resultPendingIntent = PendingIntent.GetActivity(context, intent.GetIntExtra(IdKey, 0), i, PendingIntentFlags.UpdateCurrent);

                NotificationCompat.Builder builder = new NotificationCompat.Builder(context, channelId);

                Notification notification;
                // The failure is logged and then rethrown, so nothing is shown and the dictionary
                // entry is kept.
                try
                {
                    notification = builder.SetAutoCancel(true)
                       .SetContentIntent(resultPendingIntent)
                       .SetContentTitle(intent.GetStringExtra(TitleKey))
                       .SetContentText(intent.GetStringExtra(MessageKey))
                       .SetSmallIcon(_resourceProxy.GetResource<int>("NotificationIcon", 0))
                       .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                       .Build();
                }
                catch (Exception e)
                {
                    Soltenor.Resolve<ILoggerService>().LogAndPrint(LogLevel.Trace, "FAILED TO CREATE NOTIFICATION : SOLTENOR.PluginFramework.Base.Droid.NotificationService");
                    throw e;
                }

                // display the notification
                manager.Notify(intent.GetIntExtra(IdKey, 0), notification);

                // if successfull, remove it from the Notification Dictionary
                if (Guid.TryParse(intent.GetStringExtra(GuidKey), out var guid))
                {
                    // The id becomes free for GetNextKeyId once the notification has been shown.
                    NotificationsDictionary.Remove(guid);
                }
            }
        }
    }
}
