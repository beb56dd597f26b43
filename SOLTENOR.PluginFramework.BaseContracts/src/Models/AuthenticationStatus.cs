namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Outcome of a sign-in step. Below 200 sign-in goes on (0 success, 100-199 warnings); 200 and
    /// above block it: "(int)status &gt;= 200" (SOLTENOR.Plugin.Authentication.Base, SOLTENOR.Plugin.Authentication.Remote), "&gt;= LOGIN_STATUS_ERROR" (SOLTENOR.Plugin.BaseUI.MasterDetail) and
    /// "&gt;= Unauthorised" (SOLTENOR.Plugin.Login.Standard). Names that are one:
    /// None = Success = success = LOGIN_STATUS_OK = APP_VERSION_OK (no error: the login pages show
    /// no alert for None (SOLTENOR.Plugin.Login.Standard) or success (NorroLix.Core), and SOLTENOR.Plugin.BaseUI.MasterDetail passes LOGIN_STATUS_OK and tests a
    /// refresh's Success against it);
    /// Unauthorised = Unauthorized;
    /// VersionNotSupported (SOLTENOR.Plugin.Authentication.Base) = LOGIN_STATUS_VERSION_CONTROL_FAILED (SOLTENOR.Plugin.BaseUI.MasterDetail).
    /// The names are text keys ("{status}_TITLE") and the status handed to a third-party app.
    /// </summary>
    public enum AuthenticationStatus
    {
        None = 0,
        Success = None,
        success = None,
        LOGIN_STATUS_OK = None,
        APP_VERSION_OK = None,
        Authenticated = 1,

        VersionDeprecated = 100,
        APP_VERSION_OUTDATED = 101,

        LOGIN_STATUS_ERROR = 200,
        Unauthorised = 201,
        Unauthorized = Unauthorised,
        ConnectionProblem = 202,
        MissingParameter = 203,
        PermissionsError = 204,
        UserPasswordMissing = 205,
        LocalNetworkNotFixed = 206,
        ServerNotResponding = 207,
        DataRetrievalFailed = 208,
        DeviceModified = 209,
        DeviceLockNotEnabled = 210,
        DeviceNotSupported = 211,
        VersionNotSupported = 212,
        LOGIN_STATUS_VERSION_CONTROL_FAILED = VersionNotSupported,
        APP_VERSION_INCOMPATIBLE = 213,
        LOGIN_STATUS_APP_VERSION_UPDATED = 214,
        LOGIN_STATUS_TOO_MANY_ATTEMPTS = 215,
        Fail401NoAccount = 216,
        Fail404AuthenticationEndpoint = 217,
        FailNullClientParameters = 218,
        FailRetrievingAccessToken = 219,
        FailSessionDataNull = 220,

        // Statuses handed back to a calling third-party app.
        CancelledByUser = 300,
        ApplicationDisplayError = 301,
        ReturnToHAutoFromThirdPartyLogin = 302,
        nhsfi_exited = 303,
        nhsfi_notlinkedtoaccount = 304
    }
}
