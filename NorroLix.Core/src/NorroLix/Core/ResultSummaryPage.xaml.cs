using Xamarin.Forms;

using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResultDetail.NorroLix;

namespace NorroLix.Core
{
    /// <summary>
    /// Result Summary Page
    /// </summary>
    public partial class ResultSummaryPage : SOLTENORContentPage, IRegionView
    {
        bool extendedDetailOpen;
        /// <summary>
        /// ListView Item Tapped Handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameter</param>
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Get Item
            var selectedResult = (sender as ListView).SelectedItem as DetailedResult;
            // Only the first tap opens the extended detail, until the page appears again.
            if (extendedDetailOpen.Equals(false))
            {
                extendedDetailOpen = true;
                var viewModel = (BindingContext as ResultSummaryViewModel);
                viewModel.ExtendedAction(selectedResult);
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ResultSummaryPage()
        {
            InitializeComponent();
            EnableBackButtonOverride = true;
            CustomBackButtonAction = () =>
            {
                // Button We Want To Override
                OnBackButtonPressed();
            };
        }

        /// <summary>
        /// Fixed Regional Injection
        /// </summary>
        /// <returns>Region Name</returns>
        public string GetRegionName()
        {
            return RegionConstants.Detail; // Main
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same row be tapped again after coming back to this
            // page.
            ResultsListView.SelectedItem = null;
            extendedDetailOpen = false;
        }
        /// <summary>
        /// Hardware Back Button Pressed
        /// </summary>
        /// <returns>True</returns>
        protected override bool OnBackButtonPressed()
        {
            // Get View Model
            var viewModel = (BindingContext as ResultSummaryViewModel);
            // Back presses are consumed, and DoneAction decides where to go next.
            viewModel.DoneAction();
            return true;
        }
    }
}
