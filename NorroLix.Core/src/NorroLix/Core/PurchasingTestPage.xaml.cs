using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorroLix.Core
{
    /// <summary>
    /// Test Purchasing
    /// </summary>
    public partial class PurchasingTestPage : ContentPage,IRegionView
    {
        /// <summary>
        /// Buy a copy
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameter</param>
        private async void Purchase_Clicked(object sender, EventArgs e)
        {
            // The purchase link is read from the resource "PurchasingTestWebLink" and opened in
            // the browser.
            await Browser.OpenAsync(Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("PurchasingTestWebLink"));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PurchasingTestPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fixed Regional Injection
        /// </summary>
        /// <returns>Region Name</returns>
        public string GetRegionName()
        {
            return "Detail"; // Main
        }
    }
}
