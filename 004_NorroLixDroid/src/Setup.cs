using Android.Content;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework.Base.Droid;
using SOLTENOR.PluginFramework;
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

        /// <summary>The test-configuration loader (047) that the test flow and the scan resolve; no plug-in registers it.</summary>
        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            Soltenor.RegisterSingleton<IPMFInfoLoaderService>(() => new DALREBEXInfoLoaderService());
        }

        protected override IThirdPartyPlatformService CreateThirdPartyPlatformService()
        {
            return new ThirdPartyPlatformServiceLocal();
        }
    }
}
