// Stand-in for Xamarin.Essentials.Platform: the Android activity hooks SOLTENOR.PluginFramework.Base.Droid's activity calls. The
// Android types are taken as object so that this stand-in does not depend on the Android one.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>No call of this stand-in starts from the activity, so it is not kept.</summary>
        public static void Init(object activity, object bundle)
        {
        }

        /// <summary>No call of this stand-in waits on a permission request, so there is nothing to hand on.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
