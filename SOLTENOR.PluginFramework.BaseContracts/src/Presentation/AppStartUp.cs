using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// Restarts the app flow: closes the open modal pages and runs the registered app start again.
    /// </summary>
    public class AppStartUp
    {
        public async void AppStart()
        {
            var navigation = Application.Current.MainPage.Navigation;
            while (navigation.ModalStack.Count > 0)
                await navigation.PopModalAsync(false);

            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}
