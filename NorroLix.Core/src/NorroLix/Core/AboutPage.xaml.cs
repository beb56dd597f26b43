/*
 * Fills the About page's six paragraph labels with localized text looked up by key from the
 * language provider, and places the page in the Detail region.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace NorroLix.Core
{
    public partial class AboutPage : ContentPage, IRegionView
    {
        ILanguageProvider langProvider;

        public AboutPage()
        {
            InitializeComponent();

            // Each label is set once, when the page is built, and the provider is resolved again
            // for every key; nothing here updates the labels afterwards.
            About_Paragraph1_Label.Text = Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_ABOUT_PARAGRAPH1");
            About_Paragraph2_Label.Text = Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_ABOUT_PARAGRAPH2");
            About_Paragraph3_Label.Text = Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_ABOUT_PARAGRAPH3");
            About_Paragraph4_Label.Text = Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_ABOUT_PARAGRAPH4");
            About_Paragraph5_Label.Text = Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_ABOUT_PARAGRAPH5");
            About_Paragraph6_Label.Text = Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_ABOUT_PARAGRAPH6");

        }

        /// <summary>
        /// Returns the same Detail constant as the other pages here.
        /// </summary>
        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }


    }
}
