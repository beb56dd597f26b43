/*
 * Checks and requests Android runtime permissions for the camera, fine location, writing to
 * external storage, phone calls, SMS and fingerprint, using the current Forms context. Each Has
 * property asks ContextCompat whether the permission is granted right now. Each Request method
 * returns the state at the moment of the call. On Android 6.0 (API level 23) and above, it also
 * shows the system prompt when the permission is missing. The user's answer arrives later in the
 * activity's permission callback, tagged with the request code passed here, so the return value
 * never reflects that answer.
 */
using Android;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Collections.Generic;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class PermissionsService : IPermissionsService
    {
        /// <summary>
        /// Each check queries the live grant state, so the result can change after the user answers
        /// a prompt or edits settings.
        /// </summary>
        public bool HasCameraPermission => ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.Camera) == Permission.Granted;

        public bool HasLocationPermission => ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.AccessFineLocation) == Permission.Granted;

        public bool HasWriteStoragePermission => ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.WriteExternalStorage) == Permission.Granted;

        public bool HasPhonePermission => ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.CallPhone) == Permission.Granted;

        public bool HasSMSPermission => ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.SendSms) == Permission.Granted;

        /// <summary>
        /// Fingerprint can be checked here, but no method in this class requests it.
        /// </summary>
        public bool HasFingerprintPermission => ContextCompat.CheckSelfPermission(Xamarin.Forms.Forms.Context, Manifest.Permission.UseFingerprint) == Permission.Granted;

        /// <summary>
        /// The Request methods cast Forms.Context to Activity, so the current Forms context must be
        /// an activity.
        /// </summary>
        public bool RequestCameraPermission()
        {
            // Below API level 23 permissions are granted at install, so only the check is done.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var hasPermission = HasCameraPermission;
                // Request code 1 marks the camera request in the result callback. The other
                // methods use 2 to 6, and RequestPermissions uses 8.
                if (!hasPermission)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, new [] { Manifest.Permission.Camera }, 1);
                return hasPermission;
            }
            else
                return HasCameraPermission;
        }

        public bool RequestLocationPermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var hasPermission = HasLocationPermission;
                if (!hasPermission)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, new[] { Manifest.Permission.AccessFineLocation }, 2);
                return hasPermission;
            }
            else
                return HasLocationPermission;
        }

        public bool RequestStoragePermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var hasPermission = HasWriteStoragePermission;
                if (!hasPermission)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, new[] { Manifest.Permission.WriteExternalStorage }, 3);
                return hasPermission;
            }
            else
                return HasWriteStoragePermission;
        }

        public bool RequestCallPhonePermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var hasPermission = HasPhonePermission;
                if (!hasPermission)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, new[] { Manifest.Permission.CallPhone }, 4);
                return hasPermission;
            }
            else
                return HasPhonePermission;
        }

        public bool RequestSMSPermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var hasPermission = HasSMSPermission;
                if (!hasPermission)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, new[] { Manifest.Permission.SendSms }, 5);
                return hasPermission;
            }
            else
                return HasSMSPermission;
        }

        public bool RequestSharePermission()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
               // Sharing needs both SMS and storage. If either is missing, both are requested
               // together with code 6, and true is returned only when both are already granted.
               var hasPermission = HasSMSPermission && HasWriteStoragePermission;
               var permissions = new[] { Manifest.Permission.SendSms, Manifest.Permission.WriteExternalStorage };
                if (!hasPermission)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, permissions, 6);
                return hasPermission;
            }
            else
                return HasSMSPermission && HasWriteStoragePermission;
        }

        /// <summary>
        /// Collects every missing permission except fingerprint and asks for them in a single
        /// request with code 8. Nothing is requested when all are granted or below API level 23,
        /// and the method reports no result.
        /// </summary>
        public void RequestPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                List<string> permissions = new List<string>();
                if (!HasCameraPermission)
                    permissions.Add(Manifest.Permission.Camera);
                if (!HasLocationPermission)
                    permissions.Add(Manifest.Permission.AccessFineLocation);
                if (!HasWriteStoragePermission)
                    permissions.Add(Manifest.Permission.WriteExternalStorage);
                if (!HasPhonePermission)
                    permissions.Add(Manifest.Permission.CallPhone);
                if (!HasSMSPermission)
                    permissions.Add(Manifest.Permission.SendSms);

                if (permissions.Count > 0)
                    ActivityCompat.RequestPermissions((Android.App.Activity)Xamarin.Forms.Forms.Context, permissions.ToArray(), 8);
            }
        }
    }
}
