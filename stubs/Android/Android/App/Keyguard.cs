// Stand-in for Android's keyguard (the device's screen lock): whether a lock is set comes from the
// setting NORROLIX_DEVICE_SECURE ("false" for a device without one; a lock is set otherwise).
namespace Android.App
{
    public class KeyguardManager : Java.Lang.Object
    {
        public bool IsDeviceSecure => System.Environment.GetEnvironmentVariable("NORROLIX_DEVICE_SECURE") != "false";
    }
}
