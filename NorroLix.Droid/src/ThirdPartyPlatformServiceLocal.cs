/*
 * Sends results back to the app that launched this one by starting an explicit Android intent to
 * the callback package and class held in the wrapper helper's data, with the result map plus
 * status serialised as JSON in one extra. A login-return status instead launches a fixed companion
 * app, falling back to its store listing in the browser when that app is absent. A missing
 * callback activity is only logged as a warning.
 */
using System.Collections.Generic;
using Android.Content;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;
using Android.App;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace NorroLix.Droid
{
    /// <summary>
    /// Proprietary implementation for Android
    /// </summary>
    public class ThirdPartyPlatformServiceLocal : IThirdPartyPlatformService
    {
        /// <summary>
        /// Resolved once in the constructor; used only to log a missing callback activity.
        /// </summary>
        private ILoggerService logger;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ThirdPartyPlatformServiceLocal()
        {
            logger = Soltenor.Resolve<ILoggerService>();
        }

        /// <summary>
        /// Open the calling third party app with the results, based on values of the IThirdPartyWrapperHelperService
        /// </summary>
        public void ReturnToWrapper(AuthenticationStatus status, Dictionary<string, string> returnValues, IThirdPartyWrapperHelperService thirdPartyWrapperHelper)
        {
            // This status skips the wrapper data and the result extras entirely.
            if (status == AuthenticationStatus.ReturnToHAutoFromThirdPartyLogin)
            {
                OpenHautoFromLogin();
                return;
            }
            // Get the Wrapper data from IThirdPartyWrapperHelperService
            var wrapperHelper = Soltenor.Resolve<IThirdPartyWrapperHelperService>();
            var dataPackageName = wrapperHelper.WrapperData["WrapperCallbackPackage"];
            var dataClassName = wrapperHelper.WrapperData["WrapperCallbackClass"];

            // Set up intent
            var intent = new Intent();
            intent.SetComponent(new ComponentName(dataPackageName, dataClassName));


            // Add extras about the test result
            returnValues.Add("Status", status.ToString());
            // For example, {"Code":"1"} with status S becomes the JSON object
            // {"Code":"1","Status":"S"}.
            var json = JsonConvert.SerializeObject(returnValues);
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // The extra's key comes from the resource proxy, so the receiving app must read the
            // same key.
            var outgoingExtra = resourceProxy.GetResource<string>("OutgoingAndroidJSONExtra", "json");
            intent.PutExtra(outgoingExtra, json);
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);

            // And start the process
            try
            {
                Application.Context.StartActivity(intent);
            }

            catch (ActivityNotFoundException)
            {
                logger.Log(LogLevel.Warning, $"Third party app not found. Activity Not Found Exception thrown.");
            }
        }

        private void OpenHautoFromLogin()
        {
            var dataPackageName = "com.norrolix.hauto";
            var dataClassName = "com.norrolix.hauto.MainActivity";

            // Set up intent
            var intent = new Intent();
            intent.SetComponent(new ComponentName(dataPackageName, dataClassName));
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);

            // And start the process
            try
            {
                Application.Context.StartActivity(intent);
            }

            catch (ActivityNotFoundException)
            {
                var url = "https://play.google.com/store/apps/details?id=com.norrolix.hauto&hl=en_GB";
                Browser.OpenAsync(url);
            }
        }
    }
}
