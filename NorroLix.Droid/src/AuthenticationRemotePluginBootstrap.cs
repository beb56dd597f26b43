/*
 * MvvmCross bootstrap action that loads the remote authentication plug-in through its
 * PluginLoader.
 */
using MvvmCross.Platform.Plugins;

namespace NorroLix.Droid
{
    public class AuthenticationRemotePluginBootstrap : MvxPluginBootstrapAction<SOLTENOR.Plugin.Authentication.Remote.PluginLoader>
    {
    }
}
