using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Carousel page with the toolbar back-button override of <see cref="SOLTENORContentPage"/>;
    /// SwipeDisabled stops horizontal swipes from paging.
    /// </summary>
    public class SOLTENORCarouselPage : CarouselPage
    {
        public bool EnableBackButtonOverride { get; set; }

        public Action CustomBackButtonAction { get; set; }

        public bool SwipeDisabled { get; set; }

        /// <summary>Runs the custom back action; false when the page does not take over the button.</summary>
        public bool InvokeNavigationClick()
        {
            if (!EnableBackButtonOverride || CustomBackButtonAction == null)
                return false;
            CustomBackButtonAction();
            return true;
        }
    }
}
