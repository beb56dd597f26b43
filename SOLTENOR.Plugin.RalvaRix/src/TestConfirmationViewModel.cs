/*
 * View model for the test confirmation stage. ShowUIStage stores the message id and test result
 * and asks for this view model to be shown. Next and Previous publish the stored values as
 * choreography messages, and the button command triggers Next. The string properties give
 * localized texts for the page.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.RalvaRix
{
    public class TestConfirmationViewModel : UIStage, iUIStage
    {
        IResourceProxy resourceProxy;
        ILanguageProvider langProv;

        MvxAsyncCommand _nextClickedCommand;

        public TestConfirmationViewModel()
        {
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            langProv = Soltenor.Resolve<ILanguageProvider>();
        }

        /// <summary>
        /// Static so that a new instance, such as the page's back-button one, publishes the values
        /// last given to ShowUIStage.
        /// </summary>
        static Guid MessageId { get; set; }
        static LateralFlowTestInterpretedResult _model { get; set; }
        public override void Next()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Next, MessageId, _model));
        }

        public override void Previous()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Previous, MessageId, _model));
        }


        public IMvxCommand NextClickedCommand
        {
            get
            {
                // Built on first read and then reused.
                _nextClickedCommand = _nextClickedCommand ?? new MvxAsyncCommand(NextClickedAction);
                return _nextClickedCommand;
            }
        }

        private async Task NextClickedAction()
        {
            Next();
        }

        public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            _model = model;
            MessageId = messageID;
            ShowViewModel<TestConfirmationViewModel>();
        }

        /// <summary>
        /// This overload leaves the stored model as an earlier call set it.
        /// </summary>
        public void ShowUIStage(Guid messageID)
        {
            MessageId = messageID;
            ShowViewModel<TestConfirmationViewModel>();
        }
        /// <summary>
        /// Each text is fetched through a fresh language provider lookup on every read.
        /// </summary>
        public string TestConfirmationHeading
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_TEST_CONFIRMATION_HEADING");
        }
        public string TestConfirmationInfoLabel1
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_TEST_CONFIRMATION_INFO1");
        }
        public string TestConfirmationInfoLabel2
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_TEST_CONFIRMATION_INFO2");
        }
        public string TestConfirmationButton
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_TEST_CONFIRMATION_BUTTON");
        }

    }
}
