/*
 * Exposes device facts and actions on Android: a device id, the bundled packages.config text, the
 * ringer mode, a notification sound and an email chooser with file attachments. Each property is
 * recomputed on every read. DeviceID prefers the hardware serial and falls back to the Android ID.
 * EmailWithAttachments builds a multi-send intent whose attachments are shared as FileProvider
 * content URIs.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Android.Media;
using Android.Provider;
using Android.Net;
using Xamarin.Forms.Xaml;
using Android.Support.V4.Content;
using System.IO;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using System;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class DeviceEssentialsService : IDeviceEssentialsService
    {

        private string _deviceID;
        private string _packagesFileString;

        public string DeviceID
        {
            get
            {
                // The serial is used unless it is blank, "unknown" or "0". In those cases
                // ANDROID_ID is tried instead.
                var deviceId = global::Android.OS.Build.Serial;
                if (string.IsNullOrWhiteSpace(deviceId) || deviceId == "unknown" || deviceId == "0")
                {
                    try
                    {
                        // get ANDROID_ID
                        deviceId = Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
                    }
                    catch (Exception ex)
                    {
                        // If reading ANDROID_ID fails, the warning is logged and the original
                        // serial value is returned unchanged.
                        Android.Util.Log.Warn("DeviceInfo", "Unable to get id: ", ex.ToString());
                    }
                }
                return deviceId;
            }
        }

        public string PackagesFileString
        {
            get
            {
                var packagesConfig = string.Empty;
                // Opens the asset on every read. If the asset is missing, Open throws and the
                // exception reaches the caller.
                using (StreamReader streamReader = new StreamReader(global::Android.App.Application.Context.Assets.Open("packages.config")))
                {
                    packagesConfig = streamReader.ReadToEnd();
                }

                return packagesConfig;
            }
        }

        public DeviceRingerMode RingerStatus
        {
            get
            {
                AudioManager am = (AudioManager)Xamarin.Forms.Forms.Context.ApplicationContext.GetSystemService(Context.AudioService);

                switch (am.RingerMode)
                {
                    case RingerMode.Silent:
                        return DeviceRingerMode.Silent;
                    // The platform's Normal mode is reported as Loud.
                    case RingerMode.Normal:
                        return DeviceRingerMode.Loud;
                    case RingerMode.Vibrate:
                        return DeviceRingerMode.Vibrate;
                    default:
                        return DeviceRingerMode.Unknown;
                }
            }
        }

        public void AlertNoise()
        {
            Android.Net.Uri notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            Ringtone r = RingtoneManager.GetRingtone(Xamarin.Forms.Forms.Context.ApplicationContext, notification);
            // Plays the user's default notification sound once.
            r.Play();
        }

        public void EmailWithAttachments(List<string> filePaths, string clientChooserText, string toAddress = null, string subject = null, string message = null)
        {
            List<IParcelable> files = new List<IParcelable>();
            Intent sendIntent = new Intent(Intent.ActionSendMultiple);
            // Lets the receiving app read the content URIs attached below.
            sendIntent.SetFlags(ActivityFlags.GrantReadUriPermission);

            // Add emails to the intent
            if (!string.IsNullOrWhiteSpace(toAddress))
            {
                sendIntent.PutExtra(Intent.ExtraEmail, new string[] { toAddress });
            }

            // Set the email subject
            if (!string.IsNullOrWhiteSpace(subject))
            {
                sendIntent.PutExtra(Intent.ExtraSubject, subject);
            }

            // Include the message?
            if (!string.IsNullOrWhiteSpace(message))
            {
                sendIntent.PutExtra(Intent.ExtraText, message);
            }

            //send all the attachments
            if (filePaths != null)
            {
                foreach (string attachment in filePaths)
                {
                    // Paths that do not exist are skipped silently. An empty or null list still
                    // sends an empty stream list.
                    if (File.Exists(attachment))
                    {
                        var attachmentFile = new Java.IO.File(attachment);
                        attachmentFile.SetReadable(true, false);

                        // The authority is the package name plus ".provider". It must match a
                        // FileProvider declared for the app, or GetUriForFile throws.
                        files.Add(FileProvider.GetUriForFile(Forms.Context, Forms.Context.PackageName + ".provider", attachmentFile));
                    }
                }
            }

            // Set the MIME type
            sendIntent.SetType("text/plain");

            // Add the attachment
            sendIntent.PutParcelableArrayListExtra(Intent.ExtraStream, files);

            // Raise the Email Chooser
            Forms.Context.StartActivity(Intent.CreateChooser(sendIntent, clientChooserText));
        }
    }
}
