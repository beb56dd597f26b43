using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Content page whose toolbar back button can be taken over: while EnableBackButtonOverride
    /// is true, CustomBackButtonAction runs instead of the navigation pop.
    /// </summary>
    public class SOLTENORContentPage : ContentPage
    {
        public bool EnableBackButtonOverride { get; set; }

        public Action CustomBackButtonAction { get; set; }

        /// <summary>Runs the custom back action; false when the page does not take over the button.</summary>
        public bool InvokeNavigationClick()
        {
            if (!EnableBackButtonOverride || CustomBackButtonAction == null)
                return false;
            CustomBackButtonAction();
            return true;
        }

        protected T Resolve<T>() => Soltenor.Resolve<T>();

        protected T ResolveFirst<T>() => Soltenor.ResolveFirst<T>();
    }
}
