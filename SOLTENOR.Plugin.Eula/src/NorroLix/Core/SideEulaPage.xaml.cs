/*
 * Side menu page whose web view shows an EULA HTML file embedded in the application core assembly.
 * The file name comes from the EULAHTML_Filename resource, with EULA.html as the default. The file
 * is read again each time the page appears.
 */
using System.IO;  
using System.Reflection;  
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    public partial class SideEulaPage : ContentPage, IRegionView
    {

        private Assembly assembly;
        private string htmlString;
        private IResourceProxy resourceProxy;
        private string EULAFilename;

        public SideEulaPage()
        { 
            this.EULAFilename = Soltenor.ResolveFirst<IResourceProxy>().GetResource("EULAHTML_Filename", "EULA.html");
            InitializeComponent();
        }
       
        public string GetRegionName()
        {
            return "Detail";
        }
       
        public BaseEula EulaModel { get; set; }

        protected override void OnAppearing()
        {
            this.assembly = SOLTENORApplicationCore.Assembly;
            var resourceName = this.assembly.GetName().Name;
            // The resource name joins the assembly name, the Resources folder and the file, so an
            // assembly named App gives App.Resources.EULA.html. When no such resource exists, the
            // stream is null and the web view is left as it was.
            var str = this.assembly.GetManifestResourceStream(resourceName + ".Resources." + this.EULAFilename);

            if (str != null)
            {
                using (var reader = new StreamReader(str))
                {
                    this.htmlString = reader.ReadToEnd();
                    this.EULA_webview.Source = new HtmlWebViewSource()
                    {
                        Html = this.htmlString
                    };
                    reader.Dispose();
                }
            }
        }
    }

}
