/*
 * The code-behind for the page bound to the extended detail view model, placed in the "Detail"
 * region. Its XAML is not compiled ahead of time, so it is loaded at runtime. OnAppearing only
 * runs the base behaviour.
 */
using SOLTENOR.PluginFramework;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
[XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ExtendedResultDetailPage : ContentPage, IRegionView
    {

        public ExtendedResultDetailPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
