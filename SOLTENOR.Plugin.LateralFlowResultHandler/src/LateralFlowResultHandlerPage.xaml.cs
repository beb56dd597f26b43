/*
 * Shows a result in the "Detail" region and handles leaving it. On disappearing it announces that
 * the result was displayed. For a result not marked finished, it saves the result through the
 * result repository and starts a refresh task in the background. It then re-enables the scan
 * button through the messenger. Tapped list items are handed to the view model.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public partial class LateralFlowResultHandlerPage : ContentPage, IRegionView
    {

        private IResourceProxy resource;
        private ILoggerService _logger;

        public LateralFlowResultHandlerPage()
        {
            this.InitializeComponent();
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_PAGE_TITLE");
            resource = Soltenor.ResolveFirst<IResourceProxy>();
            _logger = Soltenor.Resolve<ILoggerService>();

            // Logs only that the notes editor lost focus; the notes text itself is not logged.
            NotesEditor.Unfocused += (sender, e) =>
            {
                _logger.Log(LogLevel.Info, "LateralFlowResultHandlerPage: Notes Added");
            };
        }



        public string GetRegionName()
        {
            return "Detail";
        }

        protected async override void OnDisappearing()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORResultDisplayedMessage(this));
            // The binding context must be a LateralFlowResultHandlerViewModel, or this cast
            // throws.
            var vm = (LateralFlowResultHandlerViewModel)this.BindingContext;
            if (!vm.IsFinishedResult)
            {
                if (vm.Result.Notes != null || vm.Result.Notes != string.Empty)
                {
                    var resultRepo = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
                    await resultRepo.UpdateAsync(vm.Result);
                }
                var refreshTask = Soltenor.ResolveFirst<IRefreshResultTask>();
                // The refresh is not awaited, so the page finishes disappearing while it still
                // runs.
                Task.Run(() => { return refreshTask.RunTask(); });
            }

            Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORIsScanButtonEnabledMessage(this, true));

            base.OnDisappearing();
        }

        public void ItemTapped(object sender, ItemTappedEventArgs args)
        {
            (BindingContext as LateralFlowResultHandlerViewModel).ShowItemDetail((LateralFlowInterpretation)args.Item);
        }

    }



}
