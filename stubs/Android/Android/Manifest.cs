// Stand-in for Mono.Android's Android.Manifest.Permission names and Android.Resource attribute ids.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Camera = "android.permission.CAMERA";
            public const string SendSms = "android.permission.SEND_SMS";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int ProgressBarStyleHorizontal = 16842873;
        }
    }
}
