// Stand-in for Mono.Android's Android.Preferences.PreferenceManager: the app's default shared preferences, kept
// in a file as Android keeps them.
using Android.Content;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return SharedPreferences.Open(context.PackageName + "_preferences");
        }
    }
}
