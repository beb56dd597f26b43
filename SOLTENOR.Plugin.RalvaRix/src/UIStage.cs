/*
 * Base for the plugin's page view models; each must implement forward and backward navigation.
 */
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.RalvaRix
{
    public abstract class UIStage : SOLTENORPluginViewModel
    {
        public abstract void Next();

        public abstract void Previous();
    }
}
