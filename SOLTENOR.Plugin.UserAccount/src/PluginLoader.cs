using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.UserAccount
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        // this is the singleton pattern - there must be only one PluginLoader
        public static readonly PluginLoader Instance = new PluginLoader();

        /// <summary>
        /// Guards against registering the plugin more than once when EnsureLoaded is called
        /// repeatedly; not thread-safe, so concurrent first calls could both register.
        /// </summary>
        private bool _loaded;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;

            _loaded = true;

            Soltenor.RegisterSOLTENORPlugin<UserAccountPlugin>();
        }
    }
}
