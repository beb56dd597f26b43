/*
 * Modal page that builds its XAML, resolves the language provider and the first resource proxy
 * when constructed, and reports "Detail" as the region it is shown in.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SOLTENOR.Plugin.Eula
{
    public partial class EULADisagreePage : ContentPage, IModalPage, IRegionView
    {
        private ILanguageProvider languageProvider;
        private IResourceProxy resourceProxy;

        public EULADisagreePage()
        {
            InitializeComponent();
            this.languageProvider = Soltenor.Resolve<ILanguageProvider>();
            this.resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
        }
        
        public string GetRegionName()
        {
            return "Detail";
        }

    }
}
