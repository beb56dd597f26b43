/*
 * Modal page that reads the EULA file name from the resource proxy before building its UI, ignores
 * the back button and exposes an EulaModel property of type BaseEula.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System.Reflection;

namespace NorroLix.Core
{
    public partial class EulaPage : ContentPage, IModalPage
    {
        private Assembly assembly;
        private string htmlString;
        private IResourceProxy resourceProxy;
        private string EULAFilename;

        public EulaPage()
        {
            // This runs before InitializeComponent, so the file name is already set while the XAML
            // is being built.
            EULAFilename = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("EULAHTML_Filename", "EULA.html");

            InitializeComponent();
        }

        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }

        /// <summary>
        /// Returning true consumes the back press, so the user cannot dismiss the page this way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public BaseEula EulaModel
        {
            get;
            set;
        }

        protected override void OnAppearing()
        {
            // The as-cast gives null when the binding context is not a BaseEula.
            BaseEula model = BindingContext as BaseEula;
        }
    }
}
