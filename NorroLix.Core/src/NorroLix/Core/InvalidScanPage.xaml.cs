using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.ResultDetail.NorroLix;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    /// <summary>
    /// Invalid Scan Result Page
    /// </summary>
    public partial class InvalidScanPage : SOLTENORContentPage, IRegionView
    {
		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidScanPage()
        {
            InitializeComponent();
            // With the override enabled, the custom back action runs the same handler as the
            // hardware back button, so both paths finish the scan in the same way.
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
            // The page is injected into the "Detail" region of the master-detail layout.
            return RegionConstants.Detail; // Main
        }

        /// <summary>
        /// Hardware Back Button Pressed
        /// </summary>
        /// <returns>True</returns>
        protected override bool OnBackButtonPressed()
        {
            // Get View Model
            var viewModel = (BindingContext as InvalidScanViewModel);
            // Returning true consumes the back press, so the page never pops itself and leaving it
            // is left to FinishAction.
            viewModel.FinishAction();
            return true;
        }
    }
}
