/*
 * The code-behind for the result list page. A tapped row opens the extended detail view, and a
 * flag blocks a second open until the page appears again. The back button is routed through the
 * view model's DoneAction instead of normal navigation.
 */
using SOLTENOR.PluginFramework;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultSummaryPage : SOLTENORContentPage, IRegionView
    {
        /// <summary>
        /// Set on the first tap and cleared only in OnAppearing, so quick repeated taps cannot push
        /// more than one detail page.
        /// </summary>
        private bool extendedDetailOpen = false;
        
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Reads the row from the list's selection rather than from the event arguments.
            var r = (sender as ListView).SelectedItem as DetailedResult;
            if (extendedDetailOpen.Equals(false))
            {
                
                var vm = (ResultSummaryViewModel) BindingContext;
                extendedDetailOpen = true;
                vm.ExtendedAction(r);
            }
        }

        public ResultSummaryPage()
        {
            InitializeComponent();
            EnableBackButtonOverride = true;
            CustomBackButtonAction = () => OnBackButtonPressed();

        }
        public string GetRegionName()
        {
            return "Detail";
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On return from the detail page, this clears the highlighted row and allows taps
            // again.
            ResultsListView.SelectedItem = null;
            extendedDetailOpen = false;
        }

        /// <summary>
        /// Returning true marks the press as handled, so DoneAction decides the next page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var vm = (ResultSummaryViewModel)(BindingContext);
            vm.DoneAction();
            return true;
        }
    }
}
