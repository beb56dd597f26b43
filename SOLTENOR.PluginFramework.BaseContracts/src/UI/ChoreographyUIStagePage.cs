using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>While EnableBackButtonOverride is true, the toolbar back button runs CustomBackButtonAction.</summary>
    public class ChoreographyUIStagePage : ContentPage
    {
        public bool EnableBackButtonOverride { get; set; }

        public Action CustomBackButtonAction { get; set; }
    }

    /// <summary>Carousel stage page with the back-button override; SwipeDisabled stops horizontal swipes.</summary>
    public class ChoreographyUIStageCarouselPage : CarouselPage
    {
        public bool EnableBackButtonOverride { get; set; }

        public Action CustomBackButtonAction { get; set; }

        public bool SwipeDisabled { get; set; }
    }
}
