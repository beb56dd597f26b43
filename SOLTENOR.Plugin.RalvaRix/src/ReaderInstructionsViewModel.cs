/*
 * View model for the reader instructions stage. ShowUIStage stores the message id and test result
 * handed to it and asks for this view model to be shown. Next and Previous publish those stored
 * values back through the messenger as choreography messages, and the button command triggers
 * Next. The string properties supply localized texts for the page's bindings.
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
    public class ReaderInstructionsViewModel : UIStage, iUIStage
    {
        IResourceProxy resourceProxy;
        ILanguageProvider langProv;

        MvxAsyncCommand _nextClickedCommand;

        public ReaderInstructionsViewModel()
        {
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            langProv = Soltenor.Resolve<ILanguageProvider>();
        }

        /// <summary>
        /// Both are static so that a new instance, such as the one the page creates for its back
        /// button, publishes the values last given to ShowUIStage.
        /// </summary>
        static Guid MessageId { get; set; }
        static LateralFlowTestInterpretedResult _model { get; set; }

        public override void Next()
        {
            // The receiver gets this instance, the direction, and the stored id and model.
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
            ShowViewModel<ReaderInstructionsViewModel>();
        }

        /// <summary>
        /// This overload leaves the stored model as an earlier call set it.
        /// </summary>
        public void ShowUIStage(Guid messageID)
        {
            MessageId = messageID;
            ShowViewModel<ReaderInstructionsViewModel>();
        }
        /// <summary>
        /// Each text is fetched through a fresh language provider lookup on every read, not through
        /// the langProv field.
        /// </summary>
        public string readerInstructionsHeading
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_HEADING");
        }
        public string readerInstructionsHeading2
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_HEADING2");
        }
        public string readerInstructionsPara1
        { 
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO1");
        }
        public string readerInstructionsPara2
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO2");
        }
        public string readerInstructionsPara3
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO3");
        }
        public string readerInstructionsPara4
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO4");
        }
        public string readerInstructionsPara5
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_INFO5");
        }
        public string readerInstructionsButton
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_READER_INSTRUCTIONS_BUTTON");
        }

    }
}
