/*
 * Menu entries are separate IMenuItem registrations, and MenuItemsService, registered once by
 * BaseApp, gathers them on each call without sorting them by Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IMenuItem
    {
        string Title { get; set; }
        Style ImageStyle { get; set; }
        int Order { get; set; }
        Action SelectAction { get; set; }
        bool IsSelected { get; set; }
        bool DontUpdateSelectedItem { get; }
    }

    public interface IMenuItemsService
    {
        IEnumerable<IMenuItem> GetAllMenuItems();
    }

    /// <summary>Every registered menu item, in registration order, as a List.</summary>
    public class MenuItemsService : IMenuItemsService
    {
        /// <summary>
        /// ToList fixes the set of items at call time, so items registered later appear only on the
        /// next call.
        /// </summary>
        public IEnumerable<IMenuItem> GetAllMenuItems() => Soltenor.ResolveAll<IMenuItem>().ToList();
    }
}
