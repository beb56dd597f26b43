/*
 * Drives the instruction intro screen by exposing localized texts for its headings, sections and
 * start button. It turns the start command into a Forward ChoreographyMessage published on
 * INDXMessenger. ShowUIStage records the message id in a static property and asks MvvmCross to
 * show this view model. Next and Previous later publish that id with a Forward or Back state, so
 * ShowUIStage has to run first. InstructionIntroPage's back handler calls Previous, and
 * ToCarouselCommand calls Next.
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
    public class InstructionIntroViewModel : UIStage, iUIStage
    {
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;
        public InstructionIntroViewModel()
        {
            // Resolves the language provider, and takes the resource proxy through ResolveFirst,
            // once per instance when it is built.
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
        }

        private Xamarin.Forms.Command _toCarouselCommand;
        public Xamarin.Forms.Command ToCarouselCommand 
        { 
            get {
                // Built on first read and kept, so the command bound to the button stays one
                // instance.
                _toCarouselCommand = _toCarouselCommand ?? new Xamarin.Forms.Command(ToCarouselCommandAction);
                return _toCarouselCommand;
            } 
        }

        private void ToCarouselCommandAction()
        {
            this.Next();
        }

        /// <summary>
        /// Private and static: every instance shares this id, so the value set by ShowUIStage is
        /// the one the shown instance publishes, and a later ShowUIStage replaces it for all
        /// instances.
        /// </summary>
        static Guid MessageId { get; set; }

        public override void Next()
        {
            // Publishes instead of navigating; the message carries this view model,
            // NavigationState.Forward, the stored id and a null fourth argument.
            Soltenor.Resolve<INDXMessenger>().Publish<ChoreographyMessage>(new ChoreographyMessage(this, NavigationState.Forward, MessageId, null));
        }

        public override void Previous()
        {
            // Back counterpart of Next, reached from the intro page's back button handler.
            Soltenor.Resolve<INDXMessenger>().Publish<ChoreographyMessage>(new ChoreographyMessage(this, NavigationState.Back, MessageId, null));
        }

        public void ShowUIStage(Guid messageID)
        {
            // Set before ShowViewModel, so the id is ready by the time the shown view model can
            // publish.
            MessageId = messageID;
            ShowViewModel<InstructionIntroViewModel>();
        }
 
        public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            MessageId = messageID;
            ShowViewModel<InstructionIntroViewModel>();
        }

        /// <summary>
        /// Every label resolves ILanguageProvider and looks up its fixed key on each read, with no
        /// caching; for example, InstructionIntroSkinCellDetail returns GetText of the
        /// SKIN_CELL_DETAIL key.
        /// </summary>
        public string InstructionIntroHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_HEADING_LABEL");
        public string InstructionIntroParagraph1 => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_PARA1_LABEL");             
        public string InstructionIntroParagraph2 => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_PARA2_LABEL"); 
        public string InstructionIntroSkinCellHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_SKIN_CELL_HEADING"); 
        public string InstructionIntroSkinCellDetail => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_SKIN_CELL_DETAIL"); 
        public string InstructionIntroSunExposureHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_SUN_EXPOSURE_HEADING");
        public string InstructionIntroSunExposureDetail => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_SUN_EXPOSURE_DETAIL");
        public string InstructionIntroMoistureLevelHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_MOISTURE_LEVELS_HEADING"); 
        public string InstructionIntroMoistureLevelDetail => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_MOISTURE_LEVELS_DETAIL"); 
        public string InstructionIntroInflammationHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_INFLAMMATION_HEADING");
        public string InstructionIntroInflammationDetail => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_INFLAMMATION_DETAIL");
        public string InstructionIntroBackgroundQuestionHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BACKGROUND_QUESTIONS_HEADING"); 
        public string InstructionIntroBackgroundQuestionDetail => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BACKGROUND_QUESTIONS_DETAIL"); 
        public string InstructionIntroBeforeStartingHeading => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BEFORE_STARTING_HEADING"); 
        public string InstructionIntroBulletPoint => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BULLET_POINT"); 
        public string InstructionIntroBeforeStartingDetail1 => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BEFORE_STARTING_DETAIL1");
        public string InstructionIntroBeforeStartingDetail2 => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BEFORE_STARTING_DETAIL2");          
        public string InstructionIntroBeforeStartingDetail3 => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BEFORE_STARTING_DETAIL3");          
        public string InstructionIntroButton => Soltenor.Resolve<ILanguageProvider>().GetText("INSTRUCTIONS_INTRO_BUTTON"); 
    }
}
