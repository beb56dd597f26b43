// Stand-in for the Android support library v4 (Android.Support.V4.*): runtime permissions of the stand-in device
// (a request is reported and granted, as a user tapping Allow, and the grant is kept), notification building and
// the file provider's content addresses.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            SharedPreferences granted = Content.ContextCompat.Grants;
            var edit = granted.Edit();
            foreach (string permission in permissions)
            {
                HostData.Report("Permissions", "granted " + permission);
                edit.PutString(permission, "granted");
            }

            edit.Apply();
            Permission[] results = permissions.Select(p => Permission.Granted).ToArray();
            ActivityHost.Enqueue(() => activity.PerformRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound)
            {
                _notification.Sound = sound;
                return this;
            }

            public Notification Build()
            {
                return _notification;
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>The permissions the user granted, kept as Android keeps them across runs.</summary>
        internal static SharedPreferences Grants => SharedPreferences.Open("granted_permissions");

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Grants.GetString(permission, null) != null ? Permission.Granted : Permission.Denied;
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        private const string Root = "/root";

        /// <summary>A content: address for the file, under the provider's authority.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse("content://" + authority + Root + new Uri(file.AbsolutePath).AbsolutePath);
        }

        /// <summary>The file behind a file: address or a content: address made by GetUriForFile.</summary>
        internal static string PathOf(Android.Net.Uri uri)
        {
            string path = uri.Path;
            if (uri.Scheme == "content")
            {
                if (!path.StartsWith(Root + "/", StringComparison.Ordinal))
                {
                    throw new System.IO.FileNotFoundException("No content provider: " + uri);
                }

                path = path.Substring(Root.Length);
            }

            return path;
        }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>Placeholder: SOLTENOR.PluginFramework.Base.Droid CustomBoxViewRenderer.cs imports this namespace and uses nothing from it.</summary>
    internal static class Placeholder
    {
    }
}
