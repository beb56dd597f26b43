namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// How the app signs in. The parts name the same two methods differently, so the names of one
    /// method share its value:
    /// no user sign-in, results belong to the device: Basic (SOLTENOR.Plugin.BaseUI.MasterDetail) = Public (SOLTENOR.Plugin.RemoteStorage RemoteStorage) =
    /// Device (SOLTENOR.Plugin.RemoteStorage upload tasks) = DEVICE_ID (SOLTENOR.Plugin.LateralFlowResultHandler) = NoAuthenticationMethod (SOLTENOR.Plugin.ResultHistory.Basic);
    /// a user's username/password token grant: Remote (SOLTENOR.Plugin.Authentication.Remote) = SSO (SOLTENOR.Plugin.BaseUI.MasterDetail) = OAuth (SOLTENOR.Plugin.RemoteStorage RemoteStorage) =
    /// User (SOLTENOR.Plugin.RemoteStorage upload tasks) = USERNAME_PASSWORD (SOLTENOR.Plugin.LateralFlowResultHandler) = Oauth2_0 (SOLTENOR.Plugin.ResultHistory.Basic).
    /// </summary>
    public enum AuthenticationMethod
    {
        Basic = 0,
        Public = Basic,
        Device = Basic,
        DEVICE_ID = Basic,
        NoAuthenticationMethod = Basic,

        Remote = 1,
        SSO = Remote,
        OAuth = Remote,
        User = Remote,
        USERNAME_PASSWORD = Remote,
        Oauth2_0 = Remote
    }
}
