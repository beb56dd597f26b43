using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>Slider that reports when the user lifts the finger, through StopTrackingTouchEvent.</summary>
    public class SOLTENORCustomSlider : Slider
    {
        public Action StopTrackingTouchEvent { get; set; }
    }
}
