/*
 * Code-behind for the About page, which sets a localized title and reports the Detail region. When
 * the ShowScheduledTestInBar resource is true, it clears the main page's toolbar and adds one
 * scheduled-tests button to this page. Its regulatory click handler opens the regulatory
 * information page.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Evrimex.Demo.Core
{
    public partial class AboutPage : ContentPage, IRegionView
    {
        public AboutPage()
        {
            InitializeComponent();
            // Format Title
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("ABOUT_PAGE_TITLE");
            // Create ScheduledTest Toolbar
            if (Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ShowScheduledTestInBar"))
            {
                // Resolving IScheduledTests or building the item may throw; any exception is
                // logged as a missing plugin and the page still loads without the button.
                try
                {
                    var scheduledTests = Soltenor.ResolveFirst<IScheduledTests>();
                    Application.Current.MainPage.ToolbarItems.Clear();
                    var scheduledTestsItem = new ToolbarItem();
                    scheduledTestsItem.Command = new Command(() =>
                    {
                        scheduledTests.OpenScheduledTests();
                    });
                    scheduledTestsItem.Order = ToolbarItemOrder.Primary;
                    // The text is bound to ScheduledTestsNumber on the page's BindingContext.
                    scheduledTestsItem.SetBinding(MenuItem.TextProperty, "ScheduledTestsNumber");
                    ToolbarItems.Add(scheduledTestsItem);
                }
                catch (Exception) { Soltenor.Resolve<ILoggerService>().Print("Missing Scheduled Plugin."); }
            }
        }
        public string GetRegionName()
        {
            // This is the same name that AboutMenuItem unregisters and registers again before it
            // shows AboutViewModel.
            return "Detail";
        }

        void OnRegulatoryClick(object sender, EventArgs e)
        {
            Soltenor.ResolveFirst<IRegulatoryInformationStart>().OpenPage();
        }
    }
}
