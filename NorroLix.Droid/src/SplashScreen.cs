using Android.App;
using SOLTENOR.PluginFramework.Base.Droid;

namespace NorroLix.Droid
{
    /// <summary>
    /// The launcher activity: it starts MvvmCross through Setup, then hands the Forms app to the
    /// navigation activity.
    /// </summary>
    [Activity(Label = "NorroLix", MainLauncher = true, NoHistory = true)]
    public class SplashScreen : MvxFormsSplashScreenActivity
    {
        public SplashScreen() : base(() => new NorroLix.Core.FormsApp())
        {
        }
    }
}
