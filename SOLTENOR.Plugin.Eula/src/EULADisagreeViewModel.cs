using System;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Eula
{
	/// <summary>
	/// This model backs the notice shown after a refusal. Its button still records an acceptance
	/// time.
	/// </summary>
	public class EULADisagreeViewModel : MvxViewModel
	{
		private ILanguageProvider prov;
		private IResourceProxy resourceProxy;

		public EULADisagreeViewModel()
		{
			this.resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
			this.prov = Soltenor.Resolve<ILanguageProvider>();
			this.AcceptCommand = new Command(AcceptCommandAction);
		}

		public string Title
		{
			get
			{
				return prov.GetText("EULA_DISAGREE_PAGE_TITLE");
			}
		}

		public string ParagraphText
		{
			get
			{
				return prov.GetText("EULA_DISAGREE_PAGE_PARAGRAPH");
			}
		}

		public string AcceptText
		{
			get
			{
				return prov.GetText("EULA_DISAGREE_PAGE_BUTTON");
			}
		}

		public Command AcceptCommand { get; set; }

		public void AcceptCommandAction(object obj)
		{
			// The key is the same "lastAcceptedEula" that EulaHelper reads through
			// GetAlternativeBehaviour and compares as a date, so it is written the same way.
			Soltenor.ResolveFirst<IKeyStore>().SetAlternativeBehaviour("lastAcceptedEula", DateTime.UtcNow.ToString());
			this.Close(this);
		}
	}

}
