using Android.Content;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework.Base.Droid;
using SOLTENOR.PluginFramework.BaseContracts;

namespace NorroLix.Droid
{
    /// <summary>
    /// The app's MvvmCross setup: the shared platform setup, with the NorroLix app and its own
    /// third-party platform service.
    /// </summary>
    public class Setup : BaseSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            return new NorroLix.Core.App();
        }

        protected override IThirdPartyPlatformService CreateThirdPartyPlatformService()
        {
            return new ThirdPartyPlatformServiceLocal();
        }
    }
}
