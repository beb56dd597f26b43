/*
 * Static helpers that the login flow calls to decide an AuthenticationStatus: user-type, version
 * and device-support checks, credential and network validation, device security checks and a
 * biometric re-authentication prompt. Each method resolves the services it needs through Soltenor
 * on every call, and the class keeps no state of its own. Each check returns the first status that
 * is not Success. UserTypeChecks relies on enum ordering: any status at or above
 * LOGIN_STATUS_ERROR stops the flow, while lower statuses are carried on in the result.
 */
#region Using Directives

using System;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace SOLTENOR.Plugin.Authentication.Base
{
    /// <summary>
    ///     Base contains methods relating to base authentication plugin.
    /// </summary>
    /// <type>Class</type>
    public static class BaseAuthenticationMethods
    {
        #region Methods

        /// <summary>
        ///     Check if user type needs to be set or device has been removed/field expired.
        /// </summary>
        /// <returns>Authentication status</returns>
        /// <remarks>
        ///     Retrieved user types will be checked to see if app version status will prohibit authentication.
        /// </remarks>
        public static async Task<AuthenticationStatus> UserTypeChecks()
        {
            // Starts as Success so that, when the user-type and version blocks are skipped, the
            // outcome depends only on the device-support check; later steps may overwrite it.
            var result = AuthenticationStatus.Success;

            // TryResolveFirst makes the user type manager optional: if none is registered, this
            // whole block is skipped and no error is raised.
            if (Soltenor.TryResolveFirst(out IUserTypeManager userTypeManager))
            {
                // A user data download is optional as well, but when one is present it must
                // succeed before AppVersionStatus is read; a false result ends the check with
                // DataRetrievalFailed.
                if (Soltenor.TryResolveFirst(out IUserDataDownload userDataDownload))
                {
                    var retrieveUserDataResult = await userDataDownload.RunTask();

                    if (!retrieveUserDataResult)
                    {
                        return AuthenticationStatus.DataRetrievalFailed;
                    }
                }

                // The resource defaults to false, so version control through the user type manager
                // is off unless it is configured.
                if (Soltenor.ResolveFirst<IResourceProxy>().GetResource("UserTypeManagerVersionControlEnabled", false))
                {
                    result = userTypeManager.AppVersionStatus;

                    // Statuses numerically at or above LOGIN_STATUS_ERROR block and are returned
                    // at once; lower ones stay in result and can be replaced by the version
                    // control service below.
                    if (result >= AuthenticationStatus.LOGIN_STATUS_ERROR)
                    {
                        return result;
                    }
                }
            }

            // Resolve rather than TryResolve, so this service is required rather than optional.
            var versionControlService = Soltenor.Resolve<IVersionControlService>();

            if (versionControlService.VersionControlServiceEnabled)
            {
                // The service is initialised on every call before IsVersionSupported is read, and
                // that read replaces any non-blocking status set above.
                await versionControlService.Initialise();
                result = versionControlService.IsVersionSupported();

                // Both statuses show the same alert, which offers the update URL. Whether the flow
                // then stops depends on the threshold test below.
                switch (result)
                {
                    case AuthenticationStatus.VersionDeprecated:
                        await ShowAlert(result, versionControlService);
                        break;

                    case AuthenticationStatus.VersionNotSupported:
                        await ShowAlert(result, versionControlService);
                        break;
                }

                if (result >= AuthenticationStatus.LOGIN_STATUS_ERROR)
                {
                    return result;
                }
            }

            var supportDeviceService = Soltenor.Resolve<ISupportedDevicesService>();

            // The device-support service is initialised before its enabled flag is read, whereas
            // the version control service is only initialised when it is enabled.
            await supportDeviceService.Initialise();

            if (supportDeviceService.SupportedDevicesEnabled)
            {
                // DeviceNotSupported blocks login. DeviceNotRecommended only warns and leaves
                // result unchanged. Any other status falls through.
                switch (supportDeviceService.IsDeviceSupported())
                {
                    case DeviceSupportedStatus.DeviceNotSupported:

                        return AuthenticationStatus.DeviceNotSupported;

                    case DeviceSupportedStatus.DeviceNotRecommended:

                        // The warning has a single confirm button, so login continues whatever the
                        // user does.
                        var languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
                        var titleText = languageProvider.GetText("DEVICE_SUPPORTED_WARNING_TITLE");
                        var messageText = languageProvider.GetText("DEVICE_SUPPORTED_WARNING_MESSAGE");
                        var confirmText = languageProvider.GetText("DEVICE_SUPPORTED_WARNING_CONFIRM");
                        Application.Current.MainPage.DisplayAlert(titleText, messageText, confirmText);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds language keys from the enum name: VersionDeprecated gives
        /// "VersionDeprecated_TITLE" and "VersionDeprecated_MESSAGE".
        /// </summary>
        private static async Task ShowAlert(AuthenticationStatus status, IVersionControlService service)
        {
            var updateUrl = string.Empty;

            // Only these two statuses take the service's update URL; any other status leaves it
            // empty and gets the single-button alert below.
            if (status == AuthenticationStatus.VersionDeprecated || status == AuthenticationStatus.VersionNotSupported)
            {
                updateUrl = service.UpdateURL;
            }

            var languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
            var titleCode = $"{status.ToString()}" + "_TITLE";
            var messageCode = $"{status.ToString()}" + "_MESSAGE";
            
            var titleText = languageProvider.GetText(titleCode);
            // The numeric status is inserted into the localised message's {0} placeholder; a
            // message without a placeholder is shown unchanged.
            var messageText = string.Format(languageProvider.GetText(messageCode), (int)status);

            // When there is an update URL, the alert has two buttons; DisplayAlert yields true for
            // the confirm button, which opens the URL with the Xamarin.Essentials browser.
            if (!string.IsNullOrEmpty(updateUrl))
            {
                var confirmText = languageProvider.GetText("AUTHENTICATION_STATUS_ALERT_UPDATE");
                var cancelText = languageProvider.GetText("AUTHENTICATION_STATUS_ALERT_CANCEL");

                var response = await Application.Current.MainPage.DisplayAlert(titleText,
                    messageText,
                    confirmText,
                    cancelText);

                if (response)
                {
                    await Browser.OpenAsync(updateUrl);
                }
            }
            else
            {
                // When there is no update URL, only an acknowledgement button is offered.
                var confirmText = languageProvider.GetText("AUTHENTICATION_STATUS_ALERT_CONFIRM");
                Application.Current.MainPage.DisplayAlert(titleText,
                    messageText,
                    confirmText);
            }
        }

        /// <summary>
        ///     Performs validation and connection check for a given username and password
        /// </summary>
        /// <returns>Authentication status</returns>
        /// <remarks>IF COPIED TO A NEW PLUGIN, PLEASE ENSURE THOROUGH TESTING IS CARRIED OUT</remarks>
        public static async Task<AuthenticationStatus> PerformValidation(string username, string password)
        {
            // Check username & password present
            var result = ValidateInput(username, password);

            // Input is checked before the network, so missing credentials are reported without
            // reading the network status.
            if (result != AuthenticationStatus.Success)
            {
                return result;
            }

            // Check network connection
            result = CheckConnection();

            if (result != AuthenticationStatus.Success)
            {
                return result;
            }

            // Reached only when both the input and connection checks returned Success.
            return AuthenticationStatus.Success;
        }

        /// <summary>
        /// Performs a security check against the device in question.
        /// </summary>
        /// <returns>Authentication status.</returns>
        public static AuthenticationStatus PerformSecurityChecks()
        {
            // Check device is not modified or rooted
            var result = DeviceModified();

            // A modified device takes precedence over the device lock check, which is not run in
            // that case.
            if (result != AuthenticationStatus.Success)
            {
                return result;
            }

            // Check a device lock is set on the device
            result = DeviceLockEnabled();

            if (result != AuthenticationStatus.Success)
            {
                return result;
            }

            return AuthenticationStatus.Success;
        }

        /// <summary>
        ///     Validates that a network connection is available.
        /// </summary>
        /// <returns>Authentication status</returns>
        public static AuthenticationStatus CheckConnection()
        {
            // Local access maps to LocalNetworkNotFixed, None or Unknown maps to
            // ServerNotResponding, and any other access level counts as Success.
            switch (Soltenor.ResolveFirst<IAPITools>().NetworkStatus)
            {
                case SOLTENORNetworkAccess.Local:
                    return AuthenticationStatus.LocalNetworkNotFixed;

                case SOLTENORNetworkAccess.None:
                case SOLTENORNetworkAccess.Unknown:
                    return AuthenticationStatus.ServerNotResponding;

                default:
                    return AuthenticationStatus.Success;
            }
        }

        /// <summary>
        ///  Checks the username & password inputs are valid and both present.
        /// </summary>
        /// <returns> An object with the status properties set accordingly.</returns>
        public static AuthenticationStatus ValidateInput(string username, string password)
        {
            // Whitespace-only input counts as missing: a username of "  " returns
            // UserPasswordMissing. The values are not checked any further.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                return AuthenticationStatus.UserPasswordMissing;
            }

            return AuthenticationStatus.Success;
        }

        /// <summary>
        /// Checks if the device is modified e.g. rooted/a simulator.
        /// </summary>
        /// <returns>An authentication status.</returns>
        public static AuthenticationStatus DeviceModified()
        {
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // The flag defaults to false, and && short-circuits, so IDeviceSecurity is resolved
            // only when detection is enabled.
            if (resourceProxy.GetResource("DeviceModifiedDetectionEnabled", false) && Soltenor.ResolveFirst<IDeviceSecurity>().IsDeviceModified)
            {
                return AuthenticationStatus.DeviceModified;
            }

            return AuthenticationStatus.Success;
        }

        /// <summary>
        /// Checks if a device lock is enabled.
        /// </summary>
        /// <returns>An authentication status.</returns>
        public static AuthenticationStatus DeviceLockEnabled()
        {
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // The lock check runs only when this resource is set; if DeviceLockCheck returns
            // false, the result is DeviceLockNotEnabled.
            if (resourceProxy.GetResource("DeviceLockCheckEnabled", false))
            {
                var supportedDevicesService = Soltenor.Resolve<ISupportedDevicesService>();
                supportedDevicesService.Initialise();

                if (!supportedDevicesService.DeviceLockCheck())
                {
                    return AuthenticationStatus.DeviceLockNotEnabled;
                }
            }

            return AuthenticationStatus.Success;
        }

        /// <summary>
        /// Check if biometric re-authentication should be enabled.
        /// </summary>
        /// <returns>Whether biometric re-auth should be enabled.</returns>
        public static async Task<bool> BiometricReAuthCheckAsync()
        {
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // Defaults to false, so the prompt is off unless it is configured.
            var loginBiometricReauthenticationEnabled =
                resourceProxy.GetResource("LoginBiometricReauthenticationEnabled", false);

            var result = false;
            if (loginBiometricReauthenticationEnabled)
            {
                var languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
                var titleText = languageProvider.GetText("BIOMETRIC_AUTHENTICATION_ENABLE_TITLE");
                var messageText = languageProvider.GetText("BIOMETRIC_AUTHENTICATION_ENABLE_MESSAGE");
                var confirmText = languageProvider.GetText("BIOMETRIC_AUTHENTICATION_ENABLE_CONFIRM");
                var cancelText = languageProvider.GetText("BIOMETRIC_AUTHENTICATION_ENABLE_CANCEL");

                // Returns true only if the user picks the confirm button; when the feature is
                // disabled, false is returned without any prompt.
                result = await Application.Current.MainPage.DisplayAlert(titleText, 
                    messageText,
                    confirmText,
                    cancelText);
            }

            return result;
        }

        #endregion
    }
}
