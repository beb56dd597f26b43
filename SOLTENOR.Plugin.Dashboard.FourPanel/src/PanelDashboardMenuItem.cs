/*
 * A menu entry that opens the panel dashboard when selected. It takes its title from the language
 * provider and its image style and menu position from the resource proxy, all read once in the
 * constructor.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;

namespace SOLTENOR.Plugin.Dashboard.FourPanel
{
    public class PanelDashboardMenuItem : SOLTENORPluginViewModel, IMenuItem
    {
        bool _isSelected;

        public PanelDashboardMenuItem() : base()
        {
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("DASHBOARD_MENU_TITLE");

            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // The lambda only stores the navigation; it runs when the menu invokes SelectAction,
            // not during construction.
            SelectAction = () => ShowViewModel<PanelDashboardViewModel>();
            ImageStyle = resourceProxy.GetResource<Xamarin.Forms.Style>("DashboardPluginMenuImageStyle", null);
            // The key and a fallback value of -1 are passed to the proxy, as null is for the style
            // above.
            Order = resourceProxy.GetResource<int>("PanelDashboardMenuPosition", -1);
        }

        public string Title { get; set; }

        public Action SelectAction { get; set; }

        public Xamarin.Forms.Style ImageStyle { get; set; }

        public int Order { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Notifies on every set, even when the value is unchanged.
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool DontUpdateSelectedItem => false;
    }
}
