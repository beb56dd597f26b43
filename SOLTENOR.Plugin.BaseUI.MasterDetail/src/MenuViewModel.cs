/*
 * Holds the menu's state. It loads the items, sorts them by Order and selects the first. It
 * exposes user-account fields that are recomputed on every read and refreshes them through the
 * messenger whenever the master pane opens. It also serves localized label texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using MvvmCross.Core.ViewModels;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
    public class MenuViewModel : MvxViewModel
    {
        private readonly IMenuItemsService _menuItemsService;
        private ObservableCollection<IMenuItem> _menuItems = new ObservableCollection<IMenuItem>();
        private ILanguageProvider langProvider;

        private SOLTENORSubscriptionToken _isPresentedChangedToken;

        public MenuViewModel(IMenuItemsService menuItemsService)
        {
            _menuItemsService = menuItemsService;
            langProvider = Soltenor.Resolve<ILanguageProvider>();

            // The items are sorted in place only when the service returns a List<IMenuItem>. Any
            // other collection type makes the cast null, and the menu stays empty.
            var items = _menuItemsService.GetAllMenuItems() as List<IMenuItem>;

            if (items != null)
            {
                items.Sort(new MenuItemSort());
                _menuItems = new ObservableCollection<IMenuItem>(items);
            }

            if (_menuItems.Count > 0)
            {
                // The first item is selected both through SelectedItem and by setting its
                // IsSelected flag directly.
                SelectedItem = _menuItems[0];
                _menuItems[0].IsSelected = true;
            }

            var messenger = Soltenor.Resolve<INDXMessenger>();

            // The token is kept in a field. Only messages with Appearing true raise changes,
            // because UserAccount and ShowUserSection are computed on each get.
            _isPresentedChangedToken = messenger.SubscribeOnMainThread<SOLTENORIsPresentedChangedMessage>(message =>
            {
                if (message.Appearing)
                {
                    RaisePropertyChanged(() => UserAccount);
                    RaisePropertyChanged(() => ShowUserSection);
                }
            });
        }

        public string UserAccount
        {
            get
            {
                if (Soltenor.TryResolveFirst<IAuthentication>(out var authentication))
                {
                    // A username is returned only for a non-Basic method with a VALID session. In
                    // every other case, including when no authentication plugin resolves, the
                    // result is empty.
                    if (authentication.AuthMethod != AuthenticationMethod.Basic && authentication.CurrentSession.Valid == SessionStatus.VALID)
                    {
                        return authentication.CurrentSession.Username;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Requires the ShowAuthMenuItem resource (default false), a resolved authentication plugin
        /// and a VALID session; unlike UserAccount, Basic authentication is not excluded.
        /// </summary>
        public bool ShowUserSection => Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ShowAuthMenuItem", false) && Soltenor.TryResolveFirst(out IAuthentication authentication) && authentication.CurrentSession.Valid == SessionStatus.VALID;

        public ObservableCollection<IMenuItem> MenuItems => _menuItems;

        IMenuItem _previouslySelectedItem;
        IMenuItem _selectedItem;

        public IMenuItem SelectedItem
        {
            get => _selectedItem;

            set
            {
                // An item marked DontUpdateSelectedItem leaves the selection and all flags
                // unchanged. Setting null clears the previous item's flag.
                if (value != null && value.DontUpdateSelectedItem) return;

                _previouslySelectedItem = _selectedItem;
                _selectedItem = value;

                // The previous item is unflagged before the new one is flagged, so at most the
                // current selection keeps IsSelected set by this setter.
                if (_previouslySelectedItem != null) _previouslySelectedItem.IsSelected = false;
                if (_selectedItem != null) _selectedItem.IsSelected = true;

                RaisePropertyChanged(() => MenuItems);
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public string HomeText => langProvider.GetText("NORROLIX_MENU_HOME");
        public string ProfileText => langProvider.GetText("NORROLIX_MENU_MYPROFILE");
        public string SettingsText => langProvider.GetText("NORROLIX_MENU_SETTINGS");
        public string AboutText => langProvider.GetText("NORROLIX_MENU_ABOUT");
        public string HelpText => langProvider.GetText("NORROLIX_MENU_HELP");
        public string LegalText => langProvider.GetText("NORROLIX_MENU_LEGAL");
        public string LogoutText => langProvider.GetText("NORROLIX_MENU_LOGOUT");
    }
}
