/*
 * View model of the EULA screen. Its texts come from the language provider, and its Body is the
 * EULA URL picked from the IEula model for the current two-letter locale. Init receives the
 * acceptable flag passed through ShowViewModel and sets ShowButtons. Accepting hands off to
 * IEula.AcceptEula and then closes. Declining leads to a separate disagree screen or to a user
 * block screen, chosen by a resource flag.
 */
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Eula
{
    public class EulaViewModel : MvxViewModel
    {
        #region fields

        private ILanguageProvider langProvider;
		private IResourceProxy resource;

		private IEula _eulaHelper;

		private bool _noConnection;
		private bool _showButtons;

		#endregion fields

		#region constructors

		public EulaViewModel()
        {
            this.langProvider = Soltenor.Resolve<ILanguageProvider>();
			this.resource = Soltenor.ResolveFirst<IResourceProxy>();

			this.AcceptCommand = new Command(AcceptCommandAction);
			this.DeclineCommand = new Command(DeclineCommandAction);
        }

        #endregion constructors

        #region properties

        public Command AcceptCommand { get; set; }
		public Command DeclineCommand { get; set; }

		public bool NoConnection {
			get {
				return _noConnection;
			}
			set {
				_noConnection = value;
				RaisePropertyChanged (() => NoConnection);
			}
		}

		public bool ShowButtons {
			get {
				return _showButtons;
			}
			set {
				_showButtons = value;
				RaisePropertyChanged (() => ShowButtons);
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
		/// Reading Body also sets NoConnection. It becomes false when a URL is found. It becomes
		/// true, and an empty string is returned, when no model is loaded, no locale matches or the
		/// matching entry has no URL.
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
		/// MvvmCross matches the acceptable member of the object passed to ShowViewModel to this
		/// parameter by name.
		/// </summary>
		public void Init(bool acceptable)
		{
			this.ShowButtons = acceptable;
		}

		public void AcceptCommandAction()
		{
			this.EulaHelper.AcceptEula();
			this.Close(this);
		}
		
		/// <summary>
		/// When EulaHasDisagreePage is unset, the default of false applies, and this screen is not
		/// closed before the block screen is shown.
		/// </summary>
		public void DeclineCommandAction()
		{
			if(resource.GetResource("EulaHasDisagreePage", false)) {
				this.Close(this);
				this.ShowViewModel<EULADisagreeViewModel>();
				
			} else {
				this.ShowViewModel<UserBlockViewModel>(new { message = langProvider.GetText("EULA_BLOCKED_MESSAGE") });
			}
		}

		/// <summary>
		/// Returns the index of the first URL entry whose Locale equals TwoLetterLocale; entries en
		/// and de with locale de give 1. Returns -1 when nothing matches or no model is loaded.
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
