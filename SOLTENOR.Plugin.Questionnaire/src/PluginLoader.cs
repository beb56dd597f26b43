/*
 * Registers QuestionnairePlugin with the Soltenor framework through the shared static Instance.
 * The _loaded flag makes each later EnsureLoaded call on that instance return early without
 * registering again.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using MvvmCross.Platform;

namespace SOLTENOR.Plugin.Questionnaire
{
    /// <summary>
    /// Plugin loader.
    /// </summary>
    public class PluginLoader
       : IMvxPluginLoader
    {
		/// <summary>
		/// Instance of the plugin loader
		/// </summary>
		public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded = false;

      public void EnsureLoaded()
        {
            if (_loaded)
                return;
        
            Soltenor.RegisterSOLTENORPlugin<QuestionnairePlugin>();
        
            _loaded = true;
        }
    }
}
