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

        /// <summary>The lateral-flow services of SOLTENOR.PluginFramework.LateralFlowContracts that no plug-in registers: the test-configuration loader,
        /// which the test flow and the scan resolve, and the CSV writer that sharing a result resolves.</summary>
        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            Soltenor.RegisterSingleton<IPMFInfoLoaderService>(() => new DALREBEXInfoLoaderService());
            Soltenor.RegisterSingleton<IModelToCsvService>(() => new ModelToCsvService());
        }

        protected override IThirdPartyPlatformService CreateThirdPartyPlatformService()
        {
            return new ThirdPartyPlatformServiceLocal();
        }
    }
}
