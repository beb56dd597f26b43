namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// How the app signs in. The parts name the same two methods differently, so the names of one
    /// method share its value:
    /// no user sign-in, results belong to the device: Basic (010) = Public (036 RemoteStorage) =
    /// Device (036 upload tasks) = DEVICE_ID (026) = NoAuthenticationMethod (039);
    /// a user's username/password token grant: Remote (009) = SSO (010) = OAuth (036 RemoteStorage) =
    /// User (036 upload tasks) = USERNAME_PASSWORD (026) = Oauth2_0 (039).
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
