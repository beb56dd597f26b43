/*
 * MvvmCross loader that registers LoginStandardPlugin with the framework at most once per loader
 * instance, through the shared Instance.
 */
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.Login.Standard
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
            {
                return;
            }

            // The flag is set before registering, so a repeated EnsureLoaded call returns early.
            _loaded = true;
            PluginFramework.Soltenor.RegisterSOLTENORPlugin<LoginStandardPlugin>();
        }
    }
}
