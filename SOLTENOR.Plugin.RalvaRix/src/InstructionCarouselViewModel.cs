/*
 * Backs the eight-page instruction carousel with localized headings, texts and button labels, and
 * turns the user's forward and back moves into ChoreographyMessage publications on INDXMessenger.
 * A stage is entered through ShowUIStage, which stores the message id in a static property and
 * asks MvvmCross to show this view model type. Next and Previous later send that same id with a
 * Forward or Back state, so ShowUIStage has to run before either of them. The bound ToTimerCommand
 * ends in Next, so the view never navigates by itself.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    public class InstructionCarouselViewModel : UIStage, iUIStage
    {
        private Xamarin.Forms.Command _toTimerCommand;

        public InstructionCarouselViewModel()
        {
        }

        public Xamarin.Forms.Command ToTimerCommand
        {
            get {
                // Created on first read and reused afterwards, so every binding to ToTimerCommand
                // sees one Command instance.
                _toTimerCommand = _toTimerCommand ?? new Xamarin.Forms.Command(ToTimerCommandAction);
                return _toTimerCommand;
            }
        }

        private void ToTimerCommandAction()
        {
            this.Next();
        }

        /// <summary>
        /// Static, so the id stored by ShowUIStage on one instance is the id published by the
        /// instance MvvmCross shows; a later ShowUIStage call overwrites it for every instance.
        /// </summary>
        public static System.Guid MessageId { get; set; }
        /// <summary>
        /// Hands navigation off by publishing a ChoreographyMessage that carries this view model,
        /// NavigationState.Forward, the stored MessageId and a null fourth argument.
        /// </summary>
        public override void Next()
        {
            //Navigate to Timer
            Soltenor.Resolve<INDXMessenger>().Publish<ChoreographyMessage>(new ChoreographyMessage(this, NavigationState.Forward, MessageId, null));
        }

        public override void Previous()
        {
            // Same message as Next, but with NavigationState.Back.
            Soltenor.Resolve<INDXMessenger>().Publish<ChoreographyMessage>(new ChoreographyMessage(this, NavigationState.Back, MessageId, null));
        }

        public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            // Stored before ShowViewModel, so the id is in place before the shown view model can
            // run Next or Previous.
            MessageId = messageID;
            ShowViewModel<InstructionCarouselViewModel>();
        }

        public void ShowUIStage(Guid messageID)
        {
            MessageId = messageID;
            ShowViewModel<InstructionCarouselViewModel>();
        }

        /// <summary>
        /// Each label resolves ILanguageProvider and looks up its fixed key on every read, with no
        /// caching. Pages 1 to 8 map to the numbered keys; for example, InstructionCarouselText3
        /// returns GetText of the PAGE3_TEXT key.
        /// </summary>
        public string InstructionCarouselHeading1 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE1_HEADING");
        public string InstructionCarouselHeading2 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE2_HEADING");
        public string InstructionCarouselHeading3 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE3_HEADING");
        public string InstructionCarouselHeading4 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE4_HEADING");
        public string InstructionCarouselHeading5 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE5_HEADING");
        public string InstructionCarouselHeading6 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE6_HEADING");
        public string InstructionCarouselHeading7 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE7_HEADING");
        public string InstructionCarouselHeading8 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE8_HEADING");
        public string InstructionCarouselText1 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE1_TEXT");
        public string InstructionCarouselText2 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE2_TEXT");
        public string InstructionCarouselText3 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE3_TEXT");
        public string InstructionCarouselText4 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE4_TEXT");
        public string InstructionCarouselText5 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE5_TEXT");
        public string InstructionCarouselText6 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE6_TEXT");
        public string InstructionCarouselText7 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE7_TEXT");
        public string InstructionCarouselText8 => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_PAGE8_TEXT");
        public string InstructionCarouselNextButton => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_NEXTBUTTON");
        public string InstructionCarouselBackButton => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_BACKBUTTON");
        public string InstructionCarouselReadyButton => Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_INSTRUCTION_CAROUSEL_READYBUTTON");

    }
}
