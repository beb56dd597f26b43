/*
 * Shows the contact page: it fills the address label from localized text and places itself in the
 * Detail region.
 */
using System.Text.RegularExpressions;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    public partial class ContactUsPage : ContentPage, IRegionView
    {
        public ContactUsPage()
        {
            InitializeComponent();
            // Regex.Unescape turns stored escape sequences such as \n into real characters.
            ContactAddress.Text = Regex.Unescape(Soltenor.ResolveFirst<ILanguageProvider>().GetText("CONTACT_US_APP_ADDRESS"));
        }

        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }
    }
}
