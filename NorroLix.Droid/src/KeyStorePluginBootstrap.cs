/*
 * Empty MvvmCross bootstrap action; setup runs its inherited Run, which ensures the PluginLoader
 * imported from the KeyStore namespaces is loaded.
 */
using MvvmCross;
using MvvmCross.Platform.Plugins;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.KeyStore;
using SOLTENOR.Plugin.KeyStore.Droid;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class KeyStorePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
