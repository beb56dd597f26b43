using MvvmCross.Core.ViewModels;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Base of the app start: an app's start service shows its first view models and calls
    /// base.Start; the framework itself has nothing to show at start.
    /// </summary>
    public class SOLTENORBaseAppStartupService : MvxNavigatingObject, IMvxAppStart
    {
        public virtual void Start(object hint = null)
        {
        }
    }
}
