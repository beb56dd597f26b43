/*
 * Xamarin.Forms page for the contact screen, which places itself in the Detail region.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.ContactUs
{
    public partial class ContactUsPage : ContentPage, IRegionView
    {
        public ContactUsPage()
        {
            InitializeComponent();
        }

        public string GetRegionName()
        {
            return "Detail";
        }
    }
}
