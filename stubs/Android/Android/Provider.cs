// Stand-in for Mono.Android's Android.Provider.Settings.Secure: the device's Android id, made once at random and
// kept with the device's settings.
using System;
using System.Security.Cryptography;
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// This stub ignores the resolver and reads a local preferences file; Android queries
            /// the settings provider through it.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                SharedPreferences settings = SharedPreferences.Open("settings_secure");
                lock (settings)
                {
                    string value = settings.GetString(name, null);
                    if (value == null && name == AndroidId)
                    {
                        value = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
                        settings.Edit().PutString(name, value).Apply();
                    }

                    return value;
                }
            }
        }
    }
}
