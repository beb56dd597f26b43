using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>The presenter that holds the platform's navigation and base page providers.</summary>
    public interface IMvxPageNavigationHost
    {
        IMvxPageNavigationProvider NavigationProvider { get; set; }
        IMvxBasePageProvider BasePageProvider { get; set; }
    }

    /// <summary>The platform host of the navigation page.</summary>
    public interface IMvxPageNavigationProvider
    {
        NavigationPage NavigationPage { get; }
    }

    public interface IMvxBasePageProvider
    {
    }
}
