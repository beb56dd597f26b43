/*
 * Side menu entry for the EULA. Its title comes from the language provider, and its image style
 * and position come from application resources. Selecting it shows SideEulaViewModel with a reuse
 * presentation hint. IsSelected raises change notification so bound views follow the selection.
 */
using System;
using System.Linq.Expressions;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Newtonsoft.Json;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.LateralFlowContracts;


namespace SOLTENOR.Plugin.Eula
{
    public class EULAMenuItem : SOLTENORPluginViewModel, IMenuItem
    {
        public BaseEula EulaModel { get; set; }

        private readonly IBaseUI _baseUI;
		private IResourceProxy resource;
		private bool _isSelected;

        public EULAMenuItem()
        {
            this._baseUI = Soltenor.ResolveFirst<IBaseUI>();
            this.Title = Soltenor.Resolve<ILanguageProvider>().GetText("EULA_MENU_ITEM_TITLE");
			object foundStyle;
			// The style is optional; without a LegalMenuImageStyle resource, ImageStyle stays
			// null.
			if (Application.Current.Resources.TryGetValue("LegalMenuImageStyle", out foundStyle))
			{
				ImageStyle = (Style)foundStyle;
			}
            this.SelectAction = async () =>
            {
                this.ShowViewModel<SideEulaViewModel>(new MvxReuseViewModelPresentationHint(true));
            };
            object foundObject;
			Application.Current.Resources.TryGetValue("LegalMenuPosition", out foundObject);
			Order = (int)foundObject;
        }

        public string Title { get; set; }

        public Style ImageStyle { get; set; }

        public int Order { get; set; }

        public Action SelectAction { get; set; }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged(() => this.IsSelected);
            }
        }

        /// <summary>
        /// Has no setter, so it keeps its default of false.
        /// </summary>
        public bool DontUpdateSelectedItem { get; }
    }
}
