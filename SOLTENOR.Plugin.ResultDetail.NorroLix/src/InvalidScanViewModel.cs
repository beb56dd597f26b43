/*
 * A view model for the invalid-scan page, with localized texts and two exits. ShowPage records
 * where the flow came from in a static flag and then navigates to a new instance. FinishAction,
 * called from the page's back button, reads that flag to open either the result history or a
 * dashboard. ContactCommand opens the first contact-us plugin.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class InvalidScanViewModel : MvxViewModel
    {
        public Command ContactCommand { get; set; }
        public Command FinishedCommand { get; set; }
        /// <summary>
        /// Static, because ShowPage runs on one instance while ShowViewModel builds another, and
        /// that new instance is the one whose FinishAction reads the flag.
        /// </summary>
        private static bool PostResult { get; set; }

        private ILanguageProvider langProvider;

        public InvalidScanViewModel()
        {
            // Resolved once here and used by the four expression-bodied texts below, while the
            // reader-instruction texts resolve a provider on every read.
            langProvider = Soltenor.Resolve<ILanguageProvider>();
            ContactCommand = new Command(ContactCommandAction);
        }

        public string PageHeader => langProvider.GetText("RESULT_DETAIL_INVALID_TITLE");

        public string PageTopText => langProvider.GetText("RESULT_DETAIL_INVALID_TOP");

        public string PageBottomText => langProvider.GetText("RESULT_DETAIL_INVALID_BOTTOM");

        public string InvalidButtonText => langProvider.GetText("RESULT_DETAIL_INVALID_BUTTON");

        public string readerInstructionsHeading2
        {
            get
            {
                return Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_HEADING2");
            }
        }

        public string readerInstructionsPara4
        {
            get
            {
                return Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO4");
            }
        }

        public string readerInstructionsPara5
        {
            get
            {
                return Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO5");
            }
        }

        private void ContactCommandAction(object obj)
        {
            
            var contactusplugin = Soltenor.ResolveFirst<IContactUsPageStart>();

            contactusplugin.OpenPage();
            
        }

        public ICommand FinishCommand { get; set; }

        /// <summary>
        /// The dashboard name is the "DashboardChoice" resource with "Dashboard" appended. For
        /// example, a value of "Panel" becomes "PanelDashboard", which CreateByNameOrDefault then
        /// looks up.
        /// </summary>
        public void FinishAction()
        {
            var dashboard = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("DashboardChoice", "Panel");
            var pluginString = dashboard + "Dashboard";

            // A false flag returns the user to the result history, and a true flag starts the
            // chosen dashboard.
            if(!PostResult)
            {
                //show history
                var rhplugin = Soltenor.ResolveFirst<IResultHistoryStart>();
                rhplugin.StartViewModel();
                
            } else
            {
            //show dashboard
            var start = Soltenor.Resolve<IPluginFactoryGeneric>().CreateByNameOrDefault<IBasicDashboardStart>(pluginString);
            start.Start();
            }
        }

        /// <summary>
        /// Must run before the page opens so that the static flag is set when FinishAction later
        /// reads it.
        /// </summary>
        public void ShowPage(bool postResult)
        {
            PostResult = postResult;
            ShowViewModel<InvalidScanViewModel>();
        }
    }


}
