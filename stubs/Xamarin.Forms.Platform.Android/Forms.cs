// Stand-in for Xamarin.Forms.Platform.Android's Forms class: Init keeps the activity as the Forms context and
// installs the headless platform services that run Xamarin.Forms without Android.
using global::Android.Content;
using global::Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Init was called with.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Platform.Android.HeadlessPlatform.Install();
        }
    }
}
