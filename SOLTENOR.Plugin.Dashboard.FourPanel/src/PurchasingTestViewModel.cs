/*
 * Backs the purchase page. Three labels read localised text on each access, and WebLinkCommand
 * opens the URL it is given through the device communication agent and writes a debug log entry.
 * The agent and logger are resolved once in the constructor.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Windows.Input;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public class PurchasingTestViewModel : MvxViewModel
    {
        private ILoggerService _logger;
        private IDeviceCommunicationAgent _agent;
        private ILanguageProvider langProvider;

        public PurchasingTestViewModel()
        {
            WebLinkCommand = new Command<string>(WebLinkCommandAction);
            _agent = Soltenor.ResolveFirst<IDeviceCommunicationAgent>();
            _logger = Soltenor.Resolve<ILoggerService>();

        }

        public string PanelDashboardTitleLabel
        {
            get
            {
                // string.Format is called with no arguments, so doubled braces in the text
                // collapse to single ones and a placeholder such as {0} throws FormatException.
                return string.Format(Soltenor.Resolve<ILanguageProvider>().GetText("PURCHASE_TESTS_TITLE_LABEL"));
            }
        }

        public string PanelDashboardMainLabel
        {
            get
            {
                return string.Format(Soltenor.Resolve<ILanguageProvider>().GetText("PURCHASE_TESTS_MAIN_LABEL"));
            }
        }

        public string PanelDashboardButton
        {
            get
            {
                return string.Format(Soltenor.Resolve<ILanguageProvider>().GetText("PURCHASE_TESTS_BUTTON"));
            }
        }

        public ICommand WebLinkCommand { get; set; }

        /// <summary>
        /// The url is the command parameter bound in the page, and it is passed to the agent as
        /// given.
        /// </summary>
        public async void WebLinkCommandAction(string url)
        {
            _agent.Open(url);
            _logger.Log(LogLevel.Debug, "AboutPage: Web Page Opened");
        }
    }
}
