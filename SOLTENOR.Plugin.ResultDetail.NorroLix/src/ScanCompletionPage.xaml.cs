/*
 * The code-behind for a scan completion page placed in the "Detail" region. Its XAML is loaded at
 * runtime rather than compiled ahead of time.
 */
using SOLTENOR.PluginFramework;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
[XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ScanCompletionPage : ContentPage, IRegionView
    {

        public ScanCompletionPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }
    }
}
