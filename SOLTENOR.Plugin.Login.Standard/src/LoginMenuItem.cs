/*
 * A logout entry for the app menu. When selected, it asks the user to confirm, ends the current
 * session and shows the login page again for a freshly selected dashboard. Its title, prompt text
 * and image style all come from the resolved language and resource providers when the item is
 * constructed.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Login.Standard
{
    public class LoginMenuItem : IMenuItem
    {
        public LoginMenuItem()
        {
            Title = Soltenor.ResolveFirst<ILanguageProvider>().GetText("LOGIN_MENU_LOGOUT_TITLE");
            Order = 999999;
            SelectAction = async () =>
            {
                ILanguageProvider lang = Soltenor.ResolveFirst<ILanguageProvider>();
                string title = lang.GetText("LOGIN_ALERT_CONFIRM_LOGOUT_TITLE");
                string message = lang.GetText("LOGIN_ALERT_CONFIRM_LOGOUT_MESSAGE");
                string confirm = lang.GetText("LOGIN_ALERT_CONFIRM_LOGOUT_CONFIRM");
                string cancel = lang.GetText("LOGIN_ALERT_CONFIRM_LOGOUT_CANCEL");

                // DisplayAlert yields true only when the confirm button is pressed, so cancelling
                // leaves the session untouched.
                if (await Application.Current.MainPage.DisplayAlert(title, message, confirm, cancel))
                {
                    Soltenor.ResolveFirst<IAuthentication>().KillSession();

                    IBasicDashboardStart dashboard = await new DashboardSelecterService().GetDashboard();
                    // Passing AuthenticationStatus.None means LoginPage.OnAppearing shows no error
                    // alert after a deliberate logout.
                    Soltenor.ResolveFirst<IUserLoginPage>().ShowLoginPage(dashboard, AuthenticationStatus.None);
                }
            };

            ImageStyle = Soltenor.ResolveFirst<IResourceProxy>().GetResource<Style>("LogoutButtomImageStyle", null);
        }

        #region IMenuItem
        public string Title { get; set; }

        public Style ImageStyle { get; set; }

        public bool IsSelected { get; set; }

        public int Order { get; set; }

        public Action SelectAction { get; set; }

        public bool DontUpdateSelectedItem => true;
        #endregion
    }
}
