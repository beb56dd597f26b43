using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The framework's own part of the app: it registers the framework services that no platform
    /// setup or plug-in registers.
    /// </summary>
    public class BaseApp : MvxApplication
    {
        public override void Initialize()
        {
            Soltenor.RegisterSingleton<IRegionService>(() => new RegionService());
            Soltenor.RegisterSingleton<IPluginFactoryGeneric>(() => new GenericFactory());
            Soltenor.RegisterSingleton<IClockService>(() => new ClockService());
            Soltenor.RegisterSingleton<IUserBlockPageService>(() => new UserBlockPageService());
            Soltenor.RegisterSingleton<IMenuItemsService>(() => new MenuItemsService());
        }
    }
}
