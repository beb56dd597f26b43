/*
 * Registers DALREBEXAnalyserAgentPlugin with the SOLTENOR framework through one shared loader,
 * whose flag makes later EnsureLoaded calls return early.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.DALREBEXAnalyserAgent.Droid
{
    public class PluginLoader 
        : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        bool _loaded;
        
        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            Soltenor.RegisterSOLTENORPlugin<DALREBEXAnalyserAgentPlugin>();

            // Set only after registration succeeds, so if registration throws, a later call tries
            // again.
            _loaded = true;
        }

    }
}
