/*
 * Questionnaire flow contract that loads configured questions asynchronously, returns them, shows
 * the intro or the questionnaire, starts, and finishes with a QuestionnaireData result.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IGenericCarouselQuestionnaireStart
    {
        void ShowQuestionnaire(ObservableCollection<ConfiguredQuestion> questions);
        
        void ShowIntro();

        void Start();

        void Finish(QuestionnaireData result);

        Task<ObservableCollection<ConfiguredQuestion>> LoadConfig();

        ObservableCollection<ConfiguredQuestion> GetQuestions();
    }
}
