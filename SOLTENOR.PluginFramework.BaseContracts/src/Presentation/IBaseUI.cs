using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>The app's shell: its root page, how pages are presented and how the app starts.</summary>
    public interface IBaseUI
    {
        Page RootPage { get; }
        SOLTENORBasePresentationHelpers PresentationHelpers { get; }
        IMvxAppStart AppStart { get; }
    }
}
