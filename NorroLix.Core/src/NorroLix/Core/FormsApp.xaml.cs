/*
 * Sets up the Xamarin.Forms application: it stores its assembly and instance on
 * SOLTENORApplicationCore, loads language data, takes its root page from the base UI service and
 * then starts the MvvmCross app start.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;

namespace NorroLix.Core
{
    public partial class FormsApp
    {
        private readonly IBaseUI _baseUI;
        private readonly IKeyStore _keyStore;
        public FormsApp()
        {
            InitializeComponent();
            SOLTENORApplicationCore.Assembly = GetType().GetTypeInfo().Assembly;
            SOLTENORApplicationCore.Application = this;
            // Language data has to be loaded first, because pages created during start-up read
            // localized text in their constructors.
            Soltenor.Resolve<ILanguageProvider>().LoadLanguageData();   // load this before calling our app start.
            _keyStore = Soltenor.ResolveFirst<IKeyStore>();
            _baseUI = Soltenor.ResolveFirst<IBaseUI>();
            MainPage = _baseUI.RootPage;

            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}
