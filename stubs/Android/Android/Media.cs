// Stand-in for Mono.Android's Android.Media: the ringer mode and ringtones of the stand-in device (a ringtone
// played is reported, not sounded).
namespace Android.Media
{
    public enum RingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2
    }

    public enum RingtoneType
    {
        Notification = 2
    }

    public sealed class AudioManager : Java.Lang.Object
    {
        public RingerMode RingerMode { get; set; } = RingerMode.Normal;
    }

    public sealed class Ringtone : Java.Lang.Object
    {
        private readonly Android.Net.Uri _uri;

        internal Ringtone(Android.Net.Uri uri)
        {
            _uri = uri;
        }

        public void Play()
        {
            HostData.Report("Ringtone", "play " + _uri);
        }
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }

        public static Ringtone GetRingtone(Android.Content.Context context, Android.Net.Uri ringtoneUri)
        {
            return new Ringtone(ringtoneUri);
        }
    }
}

namespace Android.Media.Session
{
    /// <summary>Placeholder: SOLTENOR.PluginFramework.Base.Droid DeviceEssentialsService.cs imports this namespace and uses nothing from it.</summary>
    internal static class Placeholder
    {
    }
}
