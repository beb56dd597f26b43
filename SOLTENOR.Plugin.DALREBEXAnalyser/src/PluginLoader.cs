using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
    /// <summary>
    /// Plugin factory
    /// </summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <summary>
        /// Static instance for SOLTENOR
        /// </summary>
        public static readonly PluginLoader Instance = new PluginLoader();

        /// <summary>
        /// Internal flag to check if it has been loader  already
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Ensure the plugin assembly is only loaded once
        /// </summary>
        public void EnsureLoaded()
        {
            // Registration must happen once; a second call to RegisterSOLTENORPlugin is skipped by this
            // flag.
            if (_loaded) return;

            // Registers the plugin type with SOLTENOR so its ILateralFlowAnalyser contract can be
            // resolved.
            Soltenor.RegisterSOLTENORPlugin<DALREBEXAnalyserPlugin>();

            _loaded = true;
        }
    }
}
