using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>Tabbed result page with the back-button override properties of the other SOLTENOR pages.</summary>
    public class TabbedLateralFlowResultPage : TabbedPage
    {
        public bool EnableBackButtonOverride { get; set; }

        public Action CustomBackButtonAction { get; set; }
    }
}
