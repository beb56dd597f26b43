/*
 * Orders menu items in ascending order of their Order value, for sorting in MenuViewModel.
 */
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
	public class MenuItemSort : IComparer<IMenuItem>
    {
		public MenuItemSort()
		{

        }

		public int Compare(IMenuItem x, IMenuItem y)
		{
            return x.Order - y.Order;
		}
    }

}
