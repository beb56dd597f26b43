using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.IoC;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace NorroLix.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // The base framework is initialized first, so Soltenor can resolve IBaseUI below.
            new BaseApp().Initialize();

            // Every creatable type whose name ends in "Service" is registered as a lazy singleton
            // under each of its interfaces.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            RegisterAppStart(Soltenor.ResolveFirst<IBaseUI>().AppStart);
        }
    }
}
