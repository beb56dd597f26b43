/*
 * Checks whether the running app build and device are allowed, using latest and minimum builds and
 * a device support flag fetched from a remote compatibility endpoint. The constructor resolves
 * build and device information through Soltenor. GetAppCompatibilityData sends that information as
 * query values, stores the values from one returned entry, then lets CheckBuildRequirements turn
 * the build numbers into the IsMinimumBuild and IsLatestBuild flags. RunVersionCheck runs that
 * fetch, then checks in a fixed order: failed fetch first, then build, then device, showing
 * Xamarin.Forms alerts where an outcome needs one. A blocked outcome is written to the key store
 * so a later failed fetch can still block, and the method returns false on every path that calls a
 * block method.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.PluginFramework.BaseContracts;


namespace SOLTENOR.Plugin.AppCompatibility
{
    public class AppCompatibility : SOLTENORPluginViewModel, IAppCompatibility
    {
        /// <summary>
        /// Both fields are resolved once in the constructor and are read only when
        /// GetAppCompatibilityData builds its query.
        /// </summary>
        private IDeviceInformation _deviceInformation;
        private IBuildInformation _buildInformation;
        public AppCompatibility() : base()
        {
            _buildInformation = Soltenor.ResolveFirst<IBuildInformation>();
            try
            {
                // A BuildId that cannot convert to an int ends in the catch, which logs it and
                // sets CurrentBuild to 0, so the build then falls below any positive minimum; for
                // example "1042" gives 1042.
                CurrentBuild = Convert.ToInt32(_buildInformation.BuildId);
            } catch
            {
                Soltenor.Resolve<ILoggerService>().Print("APP-COMPAT-PLUGIN: Issue with build number");
                CurrentBuild = 0;
            }
            _deviceInformation = Soltenor.ResolveFirst<IDeviceInformation>();
        }


        #region IAppCompatability
        public int CurrentBuild { get; set; }
        /// <summary>
        /// Null means the server gave no answer about the device; RunVersionCheck then lets the
        /// SupportedDevicesOnly and WarnUnsupported resources decide instead of treating the device
        /// as unsupported.
        /// </summary>
        public bool? IsDeviceSupported { get; set; } = null;
        public bool IsLatestBuild { get; set; }
        public bool IsMinimumBuild { get; set; }
        /// <summary>
        /// Both limits stay 0 until a fetch in this class sets them, and RunVersionCheck reads 0
        /// for both as a failed check.
        /// </summary>
        public int LatestBuild { get; set; }
        public int MinimumBuild { get; set; }
        #endregion
        /// <summary>
        /// Set once the user declines the optional update prompt, which suppresses that prompt for
        /// the rest of this instance's life.
        /// </summary>
        private bool hasCanceled { get; set; }
        public void CheckBuildRequirements()
        {
            // Comparisons are strict, so equal builds pass: CurrentBuild 120 with MinimumBuild 100
            // and LatestBuild 130 gives IsMinimumBuild true and IsLatestBuild false, and with both
            // limits at 0 any non-negative build passes both.
            if (CurrentBuild < MinimumBuild)
                IsMinimumBuild = false;
            else
                IsMinimumBuild = true;
            if (CurrentBuild < LatestBuild)
                IsLatestBuild = false;
            else
                IsLatestBuild = true;

        }
        public async Task<bool> GetAppCompatibilityData()
        {
            var resources = Soltenor.ResolveFirst<IResourceProxy>();
            var baseUrl = resources.GetResource<string>("Hub-Base");
            var path = resources.GetResource<string>("AppCompat-Endpoint");
            // Plain concatenation, so any separator between base and path has to come from the
            // resource values themselves.
            var resultsUrl = baseUrl + path;

            IRemoteStorage remoteStorage = Soltenor.ResolveFirst<IRemoteStorage>();
            KeyValuePair<string, string> queryApp = new KeyValuePair<string, string>("app", _buildInformation.AppId);
            // phone_model joins make and model with one space; app_version sends CurrentBuild,
            // which is 0 when parsing failed.
            KeyValuePair<string, string> queryPhone = new KeyValuePair<string, string>("phone_model", _deviceInformation.DeviceMake + " " + _deviceInformation.DeviceModel);
            KeyValuePair<string, string> queryVersion = new KeyValuePair<string, string>("os_version", _deviceInformation.DeviceOS);
            KeyValuePair<string, string> queryDeviceOS = new KeyValuePair<string, string>("os", _deviceInformation.DeviceOSType);
            KeyValuePair<string, string> queryBuild = new KeyValuePair<string, string>("app_version", CurrentBuild.ToString());

            var downloadSuccess = true;
            try
            {
                // Any exception from the read, including a null result reaching results.count,
                // ends in the catch and reports failure.
                AppCompatibilityDTO results = await remoteStorage.Read<AppCompatibilityDTO>(resultsUrl, queryApp, queryBuild, queryDeviceOS, queryVersion, queryPhone);
                if (results.count > 0)
                {
                    var count = results.count;
                    // Only the entry at index count - 1 is used; with count 3 that is results[2].
                    LatestBuild = results.results[count - 1].app.latest_version;
                    MinimumBuild = results.results[count - 1].app.minimum_supported_version;
                    IsDeviceSupported = results.results[count - 1].phone.supported;
                }
                else
                    downloadSuccess = false;
            }catch(Exception)
            {
                // On failure the previous values are kept, which on a first call are 0, 0 and
                // null.
                downloadSuccess = false;
            }

            // Runs on failure too, so the flags always match the stored limits; after a failed
            // first call with a non-negative build, both flags come out true.
            CheckBuildRequirements();
            return downloadSuccess;
        }

        public async Task<bool> RunVersionCheck(bool blockAccess)
        {
            var provider = Soltenor.Resolve<ILanguageProvider>();

            // The success flag is not read; a failed fetch is recognized below by LatestBuild and
            // MinimumBuild both being 0.
            await GetAppCompatibilityData();

            var forceUpdates = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ForceUpdates");
            var warnUnsupported = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("WarnUnsupported");
            var supportedDevicesOnly = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("SupportedDevicesOnly");


            var UpdateAvailableAlertTitle = provider.GetText("VERSION_CHECKING_UPDATE_AVAILABLE_ALERT_TITLE");
            var UpdateAvailableAlertMessage = provider.GetText("VERSION_CHECKING_UPDATE_AVAILABLE_ALERT_MESSAGE");
            var UpdateAvailableAlertConfirm = provider.GetText("VERSION_CHECKING_UPDATE_AVAILABLE_ALERT_CONFIRM");
            var UpdateAvailableAlertCancel = provider.GetText("VERSION_CHECKING_UPDATE_AVAILABLE_ALERT_CANCEL");

            var ForcedUpdateAlertTitle = provider.GetText("VERSION_CHECKING_FORCED_UPDATE_ALERT_TITLE");
            var ForcedUpdateAlertMessage = provider.GetText("VERSION_CHECKING_FORCED_UPDATE_ALERT_MESSAGE");
            var ForcedUpdateAlertConfirm = provider.GetText("VERSION_CHECKING_FORCED_UPDATE_ALERT_CONFIRM");
            var ForcedUpdateAlertCancel = provider.GetText("VERSION_CHECKING_FORCED_UPDATE_ALERT_CANCEL");

            var IncompatibleDeviceAlertTitle = provider.GetText("VERSION_CHECKING_INCOMPATIBLE_DEVICE_ALERT_TITLE");
            var IncompatibleDeviceAlertMessage = provider.GetText("VERSION_CHECKING_INCOMPATIBLE_DEVICE_ALERT_MESSAGE");
            var IncompatibleDeviceAlertConfirm = provider.GetText("VERSION_CHECKING_INCOMPATIBLE_DEVICE_ALERT_CONFIRM");

            var UnsupportedDeviceAlertTitle = provider.GetText("VERSION_CHECKING_UNSUPPORTED_DEVICE_ALERT_TITLE");
            var UnsupportedDeviceAlertMessage = provider.GetText("VERSION_CHECKING_UNSUPPORTED_DEVICE_ALERT_MESSAGE");
            var UnsupportedDeviceAlertConfirm = provider.GetText("VERSION_CHECKING_UNSUPPORTED_DEVICE_ALERT_CONFIRM");

            var FailedCheckAlertTitle = provider.GetText("VERSION_CHECKING_FAILED_CHECK_ALERT_TITLE");
            var FailedCheckAlertMessage = provider.GetText("VERSION_CHECKING_FAILED_CHECK_ALERT_MESSAGE");
            var FailedCheckAlertConfirm = provider.GetText("VERSION_CHECKING_FAILED_CHECK_ALERT_CONFIRM");
            var keystore = Soltenor.ResolveFirst<IKeyStore>();
            // The flag is stored as the text of bool.ToString, "True" or "False", which bool.Parse
            // reads back.
            var blockedKey = "app_compat_blocked";

            // With no limits known, a block recorded by an earlier run keeps the user blocked;
            // otherwise a failed-check alert is shown and access is allowed.
            if (LatestBuild == 0 && MinimumBuild == 0)
            {
                var blocked = keystore.HasKey(blockedKey) ? bool.Parse(keystore.GetKey(blockedKey)) : false;
                if (blocked)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ForcedUpdateAlertTitle, ForcedUpdateAlertMessage, ForcedUpdateAlertConfirm);
                    BlockUserVersion(blockAccess);
                    return false;
                }
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(FailedCheckAlertTitle, FailedCheckAlertMessage, FailedCheckAlertConfirm);
                return true;
            }

            // ForceUpdates sends every build below the latest, even one at or above the minimum,
            // down the forced update and block path.
            if (IsMinimumBuild && (!forceUpdates || IsLatestBuild))
            {
                // Passing the build check clears the stored block before the device checks run.
                keystore.SetKey(blockedKey, false.ToString());
                // The optional prompt shows until it is first declined, and whenever it shows, the
                // method returns true and skips the device checks; for example CurrentBuild 120,
                // MinimumBuild 100, LatestBuild 130 with ForceUpdates off.
                if (!IsLatestBuild && !hasCanceled)
                {
                    var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(UpdateAvailableAlertTitle, UpdateAvailableAlertMessage, UpdateAvailableAlertConfirm, UpdateAvailableAlertCancel);
                    if (result)
                        Update();
                    else
                        hasCanceled = true;
                    return true;
                }
            }
            else
            {
                // Reached below the minimum, for example CurrentBuild 90 with MinimumBuild 100, or
                // below the latest with ForceUpdates on; the update URL is opened and the block
                // recorded before blocking.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(ForcedUpdateAlertTitle, ForcedUpdateAlertMessage, ForcedUpdateAlertConfirm);
                Update();
                keystore.SetKey(blockedKey, true.ToString());
                BlockUserVersion(blockAccess);
                return false;
            }

            // Device checks are reached only when the build is the latest or the optional update
            // was declined earlier.
            if (IsDeviceSupported != null)
            {
                // An explicit false from the server blocks the user and records the block.
                if (IsDeviceSupported != true)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(IncompatibleDeviceAlertTitle, IncompatibleDeviceAlertMessage, IncompatibleDeviceAlertConfirm);
                    keystore.SetKey(blockedKey, true.ToString());
                    BlockUserIncompatible(blockAccess);
                    return false;
                }
                keystore.SetKey(blockedKey, false.ToString());
            }
            else if (supportedDevicesOnly)
            {
                // With no server answer about the device, SupportedDevicesOnly blocks it like an
                // incompatible one.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(IncompatibleDeviceAlertTitle, IncompatibleDeviceAlertMessage, IncompatibleDeviceAlertConfirm);
                keystore.SetKey(blockedKey, true.ToString());
                BlockUserIncompatible(blockAccess);
                return false;
            }
            else if (warnUnsupported)
            {
                // WarnUnsupported only alerts, and access is still allowed.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(UnsupportedDeviceAlertTitle, UnsupportedDeviceAlertMessage, UnsupportedDeviceAlertConfirm);
            }
            return true;
        }


        public void BlockUserVersion(bool showBlockPage)
        {
            // Message and URL are resolved even when showBlockPage is false; only the navigation
            // to UserBlockViewModel depends on it.
            var message = Soltenor.Resolve<ILanguageProvider>().GetText("VERSION_CHECKING_BLOCKED_VERSION_TEXT");
            var updateURL = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("VersionUpdateURL");
            if(showBlockPage)
                ShowViewModel<UserBlockViewModel>(new { message=message,url=updateURL});
        }

        public void BlockUserIncompatible(bool showBlockPage)
        {
            // Same as BlockUserVersion but passes only the message, with no update URL.
            var message = Soltenor.Resolve<ILanguageProvider>().GetText("VERSION_CHECKING_BLOCKED_DEVICE_TEXT");
            if (showBlockPage)
                ShowViewModel<UserBlockViewModel>(new { message = message });
        }

        public void Update()
        {
            // Opens the same VersionUpdateURL resource that the version block page receives.
            var comms = Soltenor.ResolveFirst<IDeviceCommunicationAgent>();
            var url = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("VersionUpdateURL");
            comms.Open(url);
        }
    }

    /// <summary>
    /// PluginLoader registers this class with Soltenor; its Load method does nothing.
    /// </summary>
    [SOLTENORCodeContractProvider(typeof(IAppCompatibility))] //register code contract
    public class AppCompatibilityPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
}
