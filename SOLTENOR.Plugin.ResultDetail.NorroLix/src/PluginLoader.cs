/*
 * A single shared loader whose EnsureLoaded registers NorroLixResultDetailPlugin with the
 * framework. A flag makes every later call return without registering again.
 */
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            _loaded = true;
            Soltenor.RegisterSOLTENORPlugin<NorroLixResultDetailPlugin>();
        }
    }
}
