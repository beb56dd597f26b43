/*
 * Shows a tabbed lateral flow result and handles leaving it. Tapping a list item hands the tapped
 * interpretation to the view model's ShowItemDetail. The system back button runs the view model's
 * DoneCommand, while the page's custom back action starts the app again through AppStartUp. When
 * the page disappears it announces that the result was displayed, and it saves an unfinished
 * result that has notes to the result repository.
 */
using Xamarin.Forms;
using MvvmCross.Core.Navigation;
using SOLTENOR.PluginFramework;

using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.LateralFlowContracts;


namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public partial class TabbedLateralFlowResultHandlerPage : TabbedLateralFlowResultPage, IRegionView
    {
        IResourceProxy resource;
        
        public TabbedLateralFlowResultHandlerPage()
        {
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_TITLE");
            resource = Soltenor.ResolveFirst<IResourceProxy>();
            InitializeComponent();


            var model = BindingContext as TabbedLateralFlowResultHandlerViewModel;

            var overviewPage = this.FindByName<ContentPage>("Overview");
            
            // With the override enabled, the custom back action calls Handle_Clicked, which runs
            // AppStart on a new AppStartUp.
            this.EnableBackButtonOverride = true;
            this.CustomBackButtonAction = () =>
            {
                Handle_Clicked(null, null);
          
            };
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        public void TabChanged(object sender, System.EventArgs args)
        {
        }

        public void ItemTapped(object sender, ItemTappedEventArgs args)
        {
            var model = BindingContext as TabbedLateralFlowResultHandlerViewModel;
            // The tapped item must be a LateralFlowInterpretation; any other item type makes the
            // cast throw.
            model.ShowItemDetail((LateralFlowInterpretation)args.Item);
        }

        protected override bool OnBackButtonPressed()
        {
            ((TabbedLateralFlowResultHandlerViewModel)BindingContext).DoneCommand.Execute(null);

            // Returning true tells Xamarin.Forms the back press was handled, so the page is not
            // popped by the default behaviour.
            return true;
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            var app = new AppStartUp();
            app.AppStart();
        }


        protected async override void OnDisappearing()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORResultDisplayedMessage(this));
            
            var model = BindingContext as TabbedLateralFlowResultHandlerViewModel;

            // Only an unfinished result is saved, and only when its notes hold text other than
            // whitespace. base.OnDisappearing is reached only on this branch, after any save has
            // completed.
            if (model.IsFinishedResult == false)
            {
                if (!string.IsNullOrWhiteSpace(model.Result.Notes))
                {
                    var repository = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
                    await repository.UpdateAsync(model.Result);
                }
                base.OnDisappearing();
            }
        }
    }
}
