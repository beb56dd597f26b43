/*
 * Detail-region page whose content comes from its XAML; the code only builds the component and
 * passes OnAppearing to the base class.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    public partial class ExtendedResultDetailPage : ContentPage, IRegionView
    {
        public ExtendedResultDetailPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
