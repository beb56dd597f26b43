/*
 * Code-behind of the user account page, which reports "Detail", the region name that the menu
 * item's select action registers, as its region.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.UserAccount
{
    public partial class UserAccountPage : ContentPage, IRegionView
    {
        public UserAccountPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }
    }
}
