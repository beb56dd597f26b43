/*
 * Code-behind for the add-location page: it builds its XAML layout and returns "Detail" as its
 * region name from GetRegionName.
 */
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Locations
{
    public partial class AddLocationsPage : ContentPage, IRegionView , IModalPage
    {
        public AddLocationsPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }
    }
}
