/*
 * Dashboard menu entry that starts the choreography at stage 0 when selected, taking its image
 * style from application resources when that resource exists.
 */
using System;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.RalvaRix
{
	public class RalvaRixMenuItem : SOLTENORPluginViewModel, IMenuItem
	{
		private bool _isSelected;

		public RalvaRixMenuItem()
		{
			Title = "NorroLix Choreography";

			object builtInImageStyle;

			if (Application.Current.Resources.TryGetValue("BasicDashboardPluginMenuImageStyle", out builtInImageStyle))
			{
				ImageStyle = (Style)builtInImageStyle;
			}

			// Each selection builds a new controller, whose constructor resets the shared static
			// stage to 0.
			SelectAction = () => {
				new RalvaRixController().Start();
			};

			object order;

			Application.Current.Resources.TryGetValue("BasicDashboardMenuPosition", out order);

			// The looked-up order resource is not used; the position is always 1.
			Order = 1;
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				this.RaisePropertyChanged(() => IsSelected);
			}
		}

		public string Title { get; set; }

		public Action SelectAction { get; set; }

		public Style ImageStyle { get; set; }

		public int Order { get ; set; }

		public bool DontUpdateSelectedItem => true;
	}
}
