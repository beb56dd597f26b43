using SOLTENOR.PluginFramework.LateralFlowContracts;
using MvvmCross.Core.ViewModels;

namespace SOLTENOR.Plugin.Questionnaire
{
    /// <summary>
    /// Questionnaire.
    /// </summary>
    public class Questionnaire : MvxNavigatingObject, IQuestionnaire
    {
        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public iUIStage ViewModel { get { return new QuestionnaireViewModel(); } }

        public Questionnaire()
        {
            
        }

        /// <summary>
        /// Navigates through MvvmCross to the questionnaire screen; the ViewModel property instead
        /// returns a fresh instance on every read.
        /// </summary>
        public void ShowQuestionnaire()
        {
            ShowViewModel<QuestionnaireViewModel>();
        }
    }
}
