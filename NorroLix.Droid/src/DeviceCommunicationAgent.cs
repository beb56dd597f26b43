/*
 * Bootstrap action with no body whose inherited Run loads the DeviceCommunicationAgent
 * PluginLoader.
 */
using NorroLix.Core.Helpers;
using MvvmCross;
using MvvmCross.Platform.Plugins;
using Xamarin.Forms;

namespace NorroLix.Droid
{
    public class DeviceCommunicationAgent : MvxPluginBootstrapAction<SOLTENOR.Plugin.DeviceCommunicationAgent.PluginLoader>
    {
    }
}
