using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using SOLTENOR.PluginFramework.Base.Droid;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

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

        /// <summary>The test flow's configuration loader (047), which no plug-in registers; the flow's finish resolves it.</summary>
        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            Mvx.LazyConstructAndRegisterSingleton<IPMFInfoLoaderService, DALREBEXInfoLoaderService>();
        }

        protected override IThirdPartyPlatformService CreateThirdPartyPlatformService()
        {
            return new ThirdPartyPlatformServiceLocal();
        }
    }
}
