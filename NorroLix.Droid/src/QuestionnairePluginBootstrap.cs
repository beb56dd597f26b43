/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the Questionnaire
 * plugin's PluginLoader is loaded.
 */
using NorroLix.Core.Settings;
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.Questionnaire;
using NorroLix.Core.Helpers;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class QuestionnairePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
