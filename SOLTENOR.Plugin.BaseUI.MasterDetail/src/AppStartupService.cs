/*
 * Decides what the app shows once it starts. Start shows the menu, runs the base start logic and
 * then StartUpProcess. StartUpProcess requires exactly one authentication plugin and branches on
 * its AuthMethod. Basic runs the plugin's starting checks, then shows either a block page or the
 * dashboard. SSO first handles third-party wrapper sessions, then picks a path from the session's
 * validity: open the dashboard, ask for device biometric authorization before refreshing the
 * session, or show the login page. Each path that reaches the dashboard or login page asks a new
 * DashboardSelecterService which dashboard to use, and opening the dashboard always ends with the
 * EULA check.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.BaseUI.MasterDetail
{
    public class AppStartupService : SOLTENORBaseAppStartupService
    {
        /// <summary>
        /// Resolved again on every access; it is not cached.
        /// </summary>
        private IResourceProxy Resources => Soltenor.ResolveFirst<IResourceProxy>();
        public override async void Start(object hint)
        {
            // The menu view model is requested before the base start logic and before any
            // authentication check, so it is shown whichever branch startup later takes.
            ShowViewModel<MenuViewModel>();
            base.Start(hint);

            // Start returns to its caller at the checks' first wait; an exception thrown inside
            // is raised on the UI thread instead of being lost.
            await StartUpProcess();
        }

        private async Task StartUpProcess()
        {
            var dashboards = Soltenor.ResolveAll<IBasicDashboardStart>();
            // First throws when no IBasicDashboardStart is registered, so startup fails before any
            // authentication check without one.
            var firstDashboard = dashboards.First();

            var authentications = Soltenor.ResolveAll<IAuthentication>();


            // Exactly one authentication plugin is accepted: two or more throw here, and zero
            // throw just below.
            if (authentications.Count() > 1)
            {
                throw new Exception("MORE THAN ONE AUTHENTICATION PLUGIN DETECTED");
            }

            if (authentications.Count() == 0)
            {
                throw new Exception("NO AUTHENTICATION PLUGIN DETECTED");
            }

            var authentication = authentications.First();
            // An AuthMethod other than Basic or SSO matches no case, and startup does nothing
            // further.
            switch (authentication.AuthMethod)
            {
                case AuthenticationMethod.Basic:
                    await BasicStartUp(authentication);
                    break;

                case AuthenticationMethod.SSO:
                    await oAuthStartUp(authentication);
                    break;
            }
        }

        private async Task oAuthStartUp(IAuthentication authentication)
        {

            var wrapperService = Soltenor.Resolve<IThirdPartyWrapperHelperService>();


            // Wrapper sessions are handled entirely inside this block, which always returns; the
            // code after it deals only with ordinary SSO sessions.
            if (wrapperService.IsWrapperSession)
            {
                // A third-party session that is already valid skips re-authentication: the entry
                // point is opened and the modal page on top of the main page is popped.
                if (authentication.CurrentSession.IsThirdPartySession && authentication.CurrentSession.Valid == SessionStatus.VALID)
                {
                    var thirdPartyEntryPoint = Soltenor.Resolve<IPluginFactoryGeneric>().CreateByNameOrDefault<IThirdPartyEntryPoint>("Eldenia");
                    thirdPartyEntryPoint.OpenAtEntryPoint();
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }

                await new DashboardSelecterService().GetDashboard();
                // The current session is killed before AuthenticateThirdParty, so the status below
                // comes from a new third-party login.
                authentication.KillSession();
                var status = await authentication.AuthenticateThirdParty();

                // Statuses ordered below LOGIN_STATUS_ERROR count as success.
                if (status.Status < AuthenticationStatus.LOGIN_STATUS_ERROR)
                {
                    wrapperService.IsWrapperSession = true;
                    var thirdPartyEntryPoint = Soltenor.Resolve<IPluginFactoryGeneric>().CreateByNameOrDefault<IThirdPartyEntryPoint>("Eldenia");
                    thirdPartyEntryPoint.OpenAtEntryPoint();
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    // On failure, the session is dropped, the wrapper flag is cleared and control
                    // goes back to the third party with the failing status and an empty
                    // dictionary.
                    authentication.KillSession();
                    wrapperService.IsWrapperSession = false;
                    wrapperService.ReturnToThirdParty(status.Status, new System.Collections.Generic.Dictionary<string, string>());

                }
                return;
            }

            // A leftover third-party session is killed before Valid is read below, so it is not
            // treated as an ordinary SSO session.
            if (authentication.CurrentSession.IsThirdPartySession)
            {
                authentication.KillSession();
            }



            var result = authentication.CurrentSession.Valid;

            // VALID and LAPSED have their own branches; any other status shows the login page with
            // LOGIN_STATUS_OK.
            switch (result)
            {
                case SessionStatus.VALID:
                    var checkStatus = AuthenticationStatus.LOGIN_STATUS_OK;

                    // checkStatus starts at LOGIN_STATUS_OK and changes only here. The
                    // kill-and-login branch below is therefore taken only on the first launch of a
                    // build, and only if LOGIN_STATUS_APP_VERSION_UPDATED orders above
                    // LOGIN_STATUS_ERROR.
                    if (VersionTracking.IsFirstLaunchForCurrentBuild)
                    {
                        checkStatus = AuthenticationStatus.LOGIN_STATUS_APP_VERSION_UPDATED;
                    }

                    if (checkStatus > AuthenticationStatus.LOGIN_STATUS_ERROR)
                    {
                        authentication.KillSession();

                        var dashboardToUse = await new DashboardSelecterService().GetDashboard();

                        Soltenor.ResolveFirst<IUserLoginPage>().ShowLoginPage(dashboardToUse, checkStatus);
                    }
                    else if (authentication.CurrentSession.BioReAuthorisationEnabled && Resources.GetResource<bool>("ReauthenticateAtStartup", false))
                    {
                        // Biometric re-authentication of a valid session needs both the session
                        // flag and the ReauthenticateAtStartup resource, which defaults to false.
                        var security = Soltenor.ResolveFirst<IDeviceSecurity>();

                        await Task.Delay(TimeSpan.FromSeconds(1));

                        // RequestAuthorization is not awaited, so oAuthStartUp returns before
                        // either callback runs. Success goes on to refresh the session; failure
                        // shows the login page with LOGIN_STATUS_TOO_MANY_ATTEMPTS.
                        security.RequestAuthorization(async () =>
                        {
                            await BioAuthenticationSuccess();
                        }, async () =>
                        {
                            await RefreshAuthenticationFailed(AuthenticationStatus.LOGIN_STATUS_TOO_MANY_ATTEMPTS);
                        });
                    }
                    else
                    {
                        await OpenDashboard();
                    }

                    break;

                case SessionStatus.LAPSED:

                    // A lapsed session is offered biometric re-authentication on the session flag
                    // alone, without the ReauthenticateAtStartup resource. Otherwise the login
                    // page opens with LOGIN_STATUS_APP_VERSION_UPDATED.
                    if (authentication.CurrentSession.BioReAuthorisationEnabled)
                    {
                        var security = Soltenor.ResolveFirst<IDeviceSecurity>();

                        await Task.Delay(TimeSpan.FromSeconds(1));

                        security.RequestAuthorization(async () =>
                        {
                            await BioAuthenticationSuccess();
                        }, async () =>
                        {
                            await RefreshAuthenticationFailed(AuthenticationStatus.LOGIN_STATUS_TOO_MANY_ATTEMPTS);
                        });
                    }
                    else
                    {
                        var dashboardToUse = await new DashboardSelecterService().GetDashboard();

                        Soltenor.ResolveFirst<IUserLoginPage>().ShowLoginPage(dashboardToUse, AuthenticationStatus.LOGIN_STATUS_APP_VERSION_UPDATED);
                    }

                    break;

                default:

                    var dashboard = await new DashboardSelecterService().GetDashboard();

                    Soltenor.ResolveFirst<IUserLoginPage>().ShowLoginPage(dashboard, AuthenticationStatus.LOGIN_STATUS_OK);

                    break;
            }
        }

        private async Task BasicStartUp(IAuthentication authentication)
        {
            var result = await authentication.PerformStartingChecks();


            // For Basic authentication, any result at or above LOGIN_STATUS_ERROR blocks the app
            // instead of opening the dashboard.
            if (result >= AuthenticationStatus.LOGIN_STATUS_ERROR)
            {
                var languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
                // Text keys are built from the enum name. For example,
                // LOGIN_STATUS_VERSION_CONTROL_FAILED looks up
                // LOGIN_STATUS_VERSION_CONTROL_FAILED_MESSAGE and
                // LOGIN_STATUS_VERSION_CONTROL_FAILED_TITLE.
                var message = $"{result.ToString()}_MESSAGE";
                var title = $"{result.ToString()}_TITLE";
                string versionControlURL = null;

                // Only a version-control failure carries an update URL, and only while that
                // service is enabled; in every other case null is passed.
                if (result == AuthenticationStatus.LOGIN_STATUS_VERSION_CONTROL_FAILED)
                {
                    var versionControlService = Soltenor.Resolve<IVersionControlService>();
                    if (versionControlService.VersionControlServiceEnabled)
                    {
                        versionControlURL = versionControlService.UpdateURL;
                    }
                }

                Soltenor.Resolve<IUserBlockPageService>().Show(languageProvider.GetText(message), versionControlURL, languageProvider.GetText(title));
            }
            else
            {
                await OpenDashboard();
            }
        }

        private async Task OpenDashboard()
        {
            var dashboardToUse = await new DashboardSelecterService().GetDashboard();

            // The dashboard is started before the EULA check, so the EULA appears over an already
            // running dashboard.
            dashboardToUse.Start();

            EulaCheck();
        }

        private async Task BioAuthenticationSuccess()
        {
            var auth = await Soltenor.ResolveFirst<IAuthentication>().RefreshAuthentication();

            // Any status other than LOGIN_STATUS_OK is reported as too many attempts, whatever the
            // actual failure was.
            if (auth.Status != AuthenticationStatus.LOGIN_STATUS_OK)
            {
                await RefreshAuthenticationFailed(AuthenticationStatus.LOGIN_STATUS_TOO_MANY_ATTEMPTS);

                return;
            }

            await OpenDashboard();
        }

        private async Task RefreshAuthenticationFailed(AuthenticationStatus failMode)
        {
            // The dashboard is chosen before the session is killed, and the login page is shown
            // with the given failure mode.
            var dashboardToUse = await new DashboardSelecterService().GetDashboard();
            Soltenor.ResolveFirst<IAuthentication>().KillSession();
            Soltenor.ResolveFirst<IUserLoginPage>().ShowLoginPage(dashboardToUse, failMode);
        }

        private void EulaCheck()
        {
            var eulaEnabled = Resources.GetResource<bool>("EulaEnabled", false);

            if (!eulaEnabled)
                return;

            // The EULA shows only when the EulaEnabled resource is true and an IEula plugin
            // resolves; if no plugin resolves, the check is skipped without error.
            if (Soltenor.TryResolveFirst<IEula>(out var eula))
            {
                eula.ShowEula(true);
            }
        }
    }
}
