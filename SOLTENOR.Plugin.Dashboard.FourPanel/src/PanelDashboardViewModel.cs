/*
 * Backs the dashboard page. Four commands hand off to other flows, and the label properties fetch
 * localised text each time they are read. Services are resolved through expression-bodied
 * properties on every access rather than kept in fields, so each use gets whatever Soltenor
 * returns at that moment. IsLoading is set by the page when it appears.
 */
using System;
using Xamarin.Forms;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Linq;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public class PanelDashboardViewModel : MvxViewModel
    {
        bool _isLoading;

        IKeyStore Keystore => Soltenor.ResolveFirst<IKeyStore>();
        IRalvaRixController EldeniaChoreography => Soltenor.ResolveFirst<IRalvaRixController>();
        ILanguageProvider Lang => Soltenor.ResolveFirst<ILanguageProvider>();

        public Command ScanCommand { get; set; }
        public Command ResultsCommand { get; set; }
        public Command AboutCommand { get; set; }
        public Command BuyCommand { get; set; }

        public PanelDashboardViewModel()
        {
            BuyCommand = new Command(BuyCommandAction);
            AboutCommand = new Command(AboutCommandAction);
            ResultsCommand = new Command(ResultsCommandAction);
            ScanCommand = new Command(ScanCommandAction);
        }

        /// <summary>
        /// Starts the scan flow; the command parameter is ignored here and in the other three
        /// actions.
        /// </summary>
        void ScanCommandAction(object obj)
        {
            EldeniaChoreography.Start();
        }

        void ResultsCommandAction(object obj)
        {
            Soltenor.ResolveFirst<IResultHistoryStart>().StartViewModel();
        }

        void AboutCommandAction(object obj)
        {
            Soltenor.ResolveFirst<IAboutPageStart>().OpenPage();
        }

        void BuyCommandAction(object obj)
        {
            // Navigates through MvvmCross directly, while the other three actions go through
            // services resolved from Soltenor.
            ShowViewModel<PurchasingTestViewModel>();
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // PropertyChanged is raised only on a real change, so setting true twice notifies
                // once.
                if (_isLoading != value)
                {
                    _isLoading = value;
                    RaisePropertyChanged(() => IsLoading);
                }
            }
        }

        public string PanelDashboardWelcomeLabel
        {
            get
            {
                var userName = string.Empty;
                // If reading the key throws, the error is logged and the greeting is still built
                // with an empty name.
                try
                {
                    userName = Keystore.GetKey("USER_GIVENNAME");
                }
                catch (Exception)
                {
                    Soltenor.Resolve<ILoggerService>().Print("USER_GIVENNAME missing from keystore");
                }

                // The localised text serves as the format string, and the given name fills any {0}
                // placeholder in it.
                return string.Format(Lang.GetText("PANEL_DASHBOARD_WELCOME_LABEL"), userName);
            }
        }

        public string PanelDashboardNewTestLabel
        {
            get
            {
                return Lang.GetText("PANEL_DASHBOARD_NEWTEST_LABEL");
            }
        }

        public string PanelDashboardOldResultsLabel
        {
            get
            {
                return Lang.GetText("PANEL_DASHBOARD_OLDRESULTS_LABEL");
            }
        }

        public string PanelDashboardBuyTestLabel
        {
            get
            {
                return Lang.GetText("PANEL_DASHBOARD_BUYTEST_LABEL");
            }
        }


        public string PanelDashboardAboutLabel
        {
            get
            {
                return Lang.GetText("PANEL_DASHBOARD_ABOUT_LABEL");
            }
        }

    }
}
