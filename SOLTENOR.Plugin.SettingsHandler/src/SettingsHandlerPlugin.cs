/*
 * Declares the settings plugin that PluginLoader.EnsureLoaded registers with Soltenor and tags it
 * with the two contracts it provides; it also declares a settings repository built on the generic
 * local storage base for BaseRepoSetting.
 */
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;

namespace SOLTENOR.Plugin.SettingsHandler
{
    [SOLTENORCodeContractProvider(new Type[] {
        typeof(ISettingsHandler),
        typeof(IGenericLocalStorage<BaseRepoSetting>),
    })]
    public class SettingsHandlerPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public SettingsHandlerPlugin() : base()
        {
        }

        // Empty, so loading through MvvmCross adds nothing beyond the registration done by
        // PluginLoader.
        public void Load()
        {
        }
    }

    /// <summary>
    /// Local storage repository for the settings in the Plugin.
    /// </summary>
    public class SettingsRepository : GenericLocalStorageRepository<BaseRepoSetting>
    {
        public SettingsRepository()
        {
        }
    }
}
