using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using MvvmCross.Core.ViewModels;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
	/// <summary>
	/// This class represents the BaseUI
	/// </summary>
	public class BaseUI : SOLTENORPluginViewModel, IBaseUI
	{
		/// <summary>
		/// Created on first read of RootPage and reused afterwards, so the BasePage constructor and
		/// its region registrations run once per BaseUI instance.
		/// </summary>
		private Page _rootPage;

		/// <summary>
		/// Both helpers are created eagerly here, so they exist before RootPage is first read.
		/// </summary>
		public BaseUI()
        {
            PresentationHelpers = new MvxPresentationHelpers();
            AppStart = new AppStartupService();
		}

		/// <summary>
		/// Gets or sets the root page of the application
		/// </summary>
		/// <value>The root page.</value>
		public Page RootPage
		{
			get
			{
				if (_rootPage == null)
				{
					_rootPage = new BasePage();
				}
				return _rootPage;
			}
		}

        public SOLTENORBasePresentationHelpers PresentationHelpers { get; private set; }
        public IMvxAppStart AppStart { get; private set; }
	}
}
