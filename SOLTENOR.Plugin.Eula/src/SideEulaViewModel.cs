/*
 * Read-only counterpart of the EULA view model, used by the side menu. It offers the same
 * localized texts and picks the EULA URL for the current locale from the IEula model. It has no
 * commands, so nothing here records acceptance. The IEula instance is resolved on first use and
 * cached.
 */
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Eula
{
    public class SideEulaViewModel : MvxViewModel
    {
        #region fields

        private ILanguageProvider langProvider;
		private IResourceProxy resource;

		private IEula _eulaHelper;

		private bool _noConnection;

		#endregion fields

		#region constructors

		public SideEulaViewModel()
        {
            this.langProvider = Soltenor.Resolve<ILanguageProvider>();
			this.resource = Soltenor.ResolveFirst<IResourceProxy>();
        }

        #endregion constructors

        #region properties

		public bool NoConnection {
			get {
				return _noConnection;
			}
			set {
				_noConnection = value;
				RaisePropertyChanged (() => NoConnection);
			}
		}
 
        public string Title
        {
            get
            {
                return this.langProvider.GetText("EULA_TITLE");
            }
        }

        public string DeclineText
        {
            get
            {
                return this.langProvider.GetText("EULA_DECLINE_BUTTON");
            }
        }

        public string AcceptText
        {
            get
            {
                return this.langProvider.GetText("EULA_ACCEPT_BUTTON");
            }
        }

        public string DefaultBody
        {
            get
            {
                return this.langProvider.GetText("EULA_DEFAULT_BODY");
            }
        }

        /// <summary>
        /// Reading Body also updates NoConnection. It is false when a URL is found. It is true,
        /// with an empty string returned, when the model is null, the locale is absent or the
        /// entry's Url is null. The -1 check stops any indexing when no model is loaded.
        /// </summary>
        public string Body
        {
            get
            {
                int selectedLocaleIndex = GetEulaLocale();
                if ((selectedLocaleIndex != -1) && (this.EulaHelper.EulaModel.URLs[selectedLocaleIndex].Url != null))
                {
                    this.NoConnection = false;
                    return this.EulaHelper.EulaModel.URLs[selectedLocaleIndex].Url;
                }
                this.NoConnection = true;
                return string.Empty;
            }
        }

        private IEula EulaHelper => this._eulaHelper ?? (this._eulaHelper = Soltenor.ResolveFirst<IEula>()); 

		#endregion properties

		#region methods
		/// <summary>
		/// A linear scan that stops at the first match, so with two entries for the same locale
		/// only the earlier one is used.
		/// </summary>
		public int GetEulaLocale()
		{
			var eula = this.EulaHelper.EulaModel;
			if(eula != null)
			for (int i = 0; i < eula.URLs.Count; i++)
			{
				if (eula.URLs[i].Locale == langProvider.TwoLetterLocale)
				{
					return i;
				}
			} 
			return -1;
		}

		#endregion methods
	}
}
