/*
 * Shows a questionnaire and exposes its view model as an iUIStage.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IQuestionnaire
    {
        void ShowQuestionnaire();
        iUIStage ViewModel { get; }
    }
}
