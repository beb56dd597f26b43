/*
 * The attribute marks this plugin as the provider of the IQuestionnaire contract. PluginLoader
 * registers it with Soltenor, and its Load method does no setup.
 */
using SOLTENOR.PluginFramework;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.Questionnaire
{
    /// <summary>
    /// Questionnaire plugin.
    /// </summary>
    [SOLTENORCodeContractProvider(typeof(IQuestionnaire))]
    public class QuestionnairePlugin 
        : SOLTENORPluginBase, IMvxPlugin
    {
        public QuestionnairePlugin()
        {
            
        }
        public void Load()
        {
            
        }
    }
}
