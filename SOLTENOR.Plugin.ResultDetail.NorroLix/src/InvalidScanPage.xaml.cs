using SOLTENOR.PluginFramework;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvalidScanPage : SOLTENORContentPage, IRegionView
    { 
        /// <summary>
        /// The back button is redirected so the user cannot return to the scanning page.
        /// </summary>
        public InvalidScanPage()
        {
            InitializeComponent();

            /* We have to stop the user getting back to the scanning page via the back button. 
               We use SOLTENORContentPage to give us a CustomBackButtonAction and also
               a property to say whether or not we can override the back button. 
                
               The expression below uses a weird  C# syntax. The expression body on the right
               should be a function which takes no parameters and returns void. So we need something
               that looks like this:

               () => void_returning_function_body_expression;

               In this case void_returning_function_body_expression is just a call to the
               OnBackButtonPressed method for this page, so that a back button press activates old back button behaviour. 
            */
            
            EnableBackButtonOverride = true;
            // Routes the custom back action through the override below, so both paths end in
            // FinishAction.
            CustomBackButtonAction = () => OnBackButtonPressed();
        }

        public string GetRegionName()
        {
            return "Detail";
        }


        /// <summary>
        /// Returning true tells Xamarin.Forms the press is handled, so the default back navigation
        /// never runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Throws if the binding context is not an InvalidScanViewModel.
            var vm = (InvalidScanViewModel)(BindingContext);
            vm.FinishAction();
            return true;
        }
    }
}
