/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the
 * UserTypeManager plugin's PluginLoader is loaded.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.UserTypeManager;
using NorroLix.Core.Helpers;
using NorroLix.Core.Settings;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class UserTypeManagerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
