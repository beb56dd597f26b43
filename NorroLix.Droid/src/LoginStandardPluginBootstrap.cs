/*
 * Empty MvvmCross bootstrap action with no overrides; during setup its inherited Run ensures the
 * PluginLoader of the Login.Standard plugin namespace is loaded.
 */
using Android.Content;
using Android.OS;
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.Droid;
using SOLTENOR.Plugin.Login.Standard;
using Xamarin.Forms;
using MvvmCross.Core;
using Android.Media.Session;
using NorroLix.Core.Helpers;

namespace NorroLix.Droid
{
    public class LoginStandardPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
