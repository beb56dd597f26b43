/*
 * Builds the FAQ menu entry. Its localized title, optional image style and menu position come from
 * the language provider and the application resources, and selecting it navigates to FAQViewModel.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.Messenger;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.FAQ
{
	public class FAQMenuItem : SOLTENORPluginViewModel, IMenuItem
	{
		IBaseUI _baseUI;
		private bool _isSelected;

		public FAQMenuItem()
		{
			_baseUI = Soltenor.ResolveFirst<IBaseUI>();
			Soltenor.Resolve<INDXMessenger>();

			Title = Soltenor.Resolve<ILanguageProvider>().GetText("FAQ_MENU_TITLE");

			// The image style is optional; if the resource is absent, ImageStyle stays null.
			if (Xamarin.Forms.Application.Current.Resources.TryGetValue("FAQPluginMenuImageStyle", out var imageStyle))
				ImageStyle = (Style)imageStyle;

			SelectAction = new Action(() =>
			{
                var page = new NavigationPage();

                ShowViewModel<FAQViewModel>();
			});

			Xamarin.Forms.Application.Current.Resources.TryGetValue("FAQMenuPosition", out var position);
			// The position resource is unboxed directly as an int.
			Order = (int)position;
		}

		public string Title { get; set; }
		public Style ImageStyle { get; set; }
		public int Order { get; set; }
		public Action SelectAction { get; set; }

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				// Notifies on every set, even when the value is unchanged.
				RaisePropertyChanged(() => IsSelected);
			}
		}
            
        public bool DontUpdateSelectedItem
        {
			get
			{
				return false;
			}
		}
	}
}
