/*
 * Hosts the Xamarin.Forms app in a single portrait activity that also serves as the MvvmCross page
 * navigation provider. OnCreate sets the toolbar and tab layouts before base creation, then
 * initialises Forms, Essentials and the barcode scanner. It then loads the application built by
 * the splash screen activity and applies optional font-scale and privacy-screen settings.
 * Lifecycle callbacks publish foreground and background messages, and activity results become
 * photo and authentication messages. Intents carrying a JSON extra, at launch or later, go to the
 * third-party wrapper service, which can restart the app start.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;

using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.Droids.Base;

using Xamarin.Essentials;
using Xamarin.Forms;

using Application = Xamarin.Forms.Application;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    [Activity(Label = "Loading", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, Exported = true)]
    public class MvxNavigationActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IMvxPageNavigationProvider
    {
        private IBaseUI _baseUI;
        private IResourceProxy _resourceProxy;
        private NavigationPage _navPage;
        private Plugin.Messenger.INDXMessenger _messenger;

        protected override void OnCreate(Bundle bundle)
        {
            // Layouts are found by name in the running app's resources. GetIdentifier returns 0
            // for a missing layout, and if either one is missing, startup stops with an exception.
            var toolbarId = Resources.GetIdentifier("toolbar", "layout", PackageName);
            var tabbarId = Resources.GetIdentifier("tabbar", "layout", PackageName);
            if (toolbarId == 0 || tabbarId == 0)
                throw new InvalidOperationException("Toolbar and Tabbar layouts must exist in Droid Project Resources/layout folder");

            // Set before base.OnCreate, the order the Forms AppCompat activity expects for these
            // static resource ids.
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = toolbarId;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = tabbarId;

            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            ZXing.Mobile.MobileBarcodeScanner.Initialize(this.Application);

            _baseUI = Soltenor.ResolveFirst<IBaseUI>();

            _resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // assuming initalized from above
            Mvx.Resolve<IMvxPageNavigationHost>().NavigationProvider = this;

            // launch the page registered by FormsApplicationPage()
            var application = MvxFormsSplashScreenActivity.Application.Invoke();
            // Keeps pages from receiving a Disappearing event each time the activity is paused.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application.SetSendDisappearingEventOnPause(application, false);
            LoadApplication(application);


            // The presence check uses this Android string resource, while CheckThirdPartyWrapper
            // reads the payload under the key from the resource proxy (default json). At launch,
            // the extra is only processed if both keys find it.
            var key = Resources.GetString(Resource.String.incoming_json_extra);
            if (this.Intent.HasExtra(key))
            {
                CheckThirdPartyWrapper(this.Intent);
            }


            // Both settings default to false when the resource proxy has no entry for them.
            if (_resourceProxy.GetResource<bool>("OverrideAndroidAccessibilityFontSetting", false))
                InitFontScale();

            bool privacyScreen = _resourceProxy.GetResource<bool>("HavePrivacyScreen", false);

            // The secure flag blocks screenshots and shows a blank preview in the recent apps
            // list.
            if (privacyScreen) this.Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }

        private void InitFontScale()
        {
            //set the scale manually
            Configuration config = Resources.Configuration;
            // Pinning FontScale to 1 makes scaled density equal plain density, so sp sizes match
            // dp. On a 2.0-density screen, ScaledDensity becomes 2.0 whatever text size the user
            // picked.
            config.FontScale = 1f; //0.85-1: small, 1.15-1.3: Larger, 1.45-2: largest

            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            metrics.ScaledDensity = config.FontScale * metrics.Density;
            BaseContext.Resources.UpdateConfiguration(config, metrics);
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarded so that Xamarin.Essentials permission requests started in this activity
            // can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// On the root detail page Back toggles the side menu unless the page takes it (the test
        /// flow's first stage), otherwise it pops the page; the app is never closed from here.
        /// </summary>
        public override async void OnBackPressed()
        {
            var regSvc = Soltenor.Resolve<IRegionService>();
            var detailRegion = regSvc.ResolveRegion("Detail") as NavigationPage;
            // When the Detail region is missing or is not a navigation page, Back does nothing.
            if (detailRegion != null)
            {
                if (detailRegion.RootPage == detailRegion.CurrentPage)
                {
                    // SendBackButtonPressed returns true when the current page handled Back
                    // itself.
                    if (detailRegion.SendBackButtonPressed())
                        return;
                    var rootPage = regSvc.ResolveRegion("Root") as MasterDetailPage;
                    rootPage.IsPresented = !rootPage.IsPresented;
                }
                else
                {
                    if (!detailRegion.SendBackButtonPressed())
                        await detailRegion.PopAsync(true);
                }
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            var logger = Soltenor.Resolve<ILoggerService>();
            var messenger = Soltenor.Resolve<Plugin.Messenger.INDXMessenger>();
            logger.Log(LogLevel.Trace, "Application Entered Background");
            // Published on every stop, for example when another activity covers this one, and not
            // only when the whole app leaves the foreground.
            messenger.Publish(new SOLTENORApplicationBackgroundMessage(this));
        }

        public NavigationPage NavigationPage
        {
            get { return this._navPage; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            var logger = Soltenor.Resolve<ILoggerService>();
            var messenger = Soltenor.Resolve<Plugin.Messenger.INDXMessenger>();
            logger.Log(LogLevel.Trace, "Application Entered Foreground");
            messenger.Publish(new SOLTENORApplicationForegroundMessage(this));
            // Permissions are requested on every start, including each return from the background.
            Soltenor.Resolve<IPermissionsService>().RequestPermissions();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckThirdPartyWrapper(intent);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Taking a picture?
                if (requestCode == 1888)
                {
                    // The Uri comes from the photo capture service. Decoding runs on a thread-pool
                    // thread, which keeps the bitmap work off the UI thread.
                    var uri = (Android.Net.Uri)Soltenor.ResolveFirst<IBasicPhotoCapture>().GetURI();

                    Task.Run(async () =>
                    {
                        DecodeURI(uri);
                    });
                }
                else if (requestCode == 8111)
                {
                    // Request code 8111 publishes an authentication-complete message with true on
                    // OK, and with false on cancel below. Other codes and results are ignored.
                    Soltenor.Resolve<Plugin.Messenger.INDXMessenger>().Publish(new SOLTENORAuthenticationCompleteMessage(this, true));

                }
            }
            else
            {
                if (resultCode == Result.Canceled)
                {
                    if (requestCode == 8111)
                    {
                        Soltenor.Resolve<Plugin.Messenger.INDXMessenger>().Publish(new SOLTENORAuthenticationCompleteMessage(this, false));
                    }
                }
            }
        }

        private async void DecodeURI(Android.Net.Uri uri)
        {
            _messenger = Soltenor.Resolve<Plugin.Messenger.INDXMessenger>();
            var inputStream = this.ContentResolver.OpenInputStream(uri);
            var orientedBitmap = BitmapFactory.DecodeStream(inputStream);

            // Subscribers first receive an empty payload, then a second message carrying the
            // encoded image.
            var data = "";
            _messenger.Publish(new SOLTENORPhotoReturnedMessage(this, data));

            using (System.IO.MemoryStream outputStream = new System.IO.MemoryStream())
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(270);

                // For example, a 4000 by 3000 photo is scaled to 1000 by 750, then rotated 270
                // degrees to 750 by 1000 before PNG compression and Base64 encoding.
                int height = orientedBitmap.Height / 4;
                int width = orientedBitmap.Width / 4;
                var scaledBitmap = Bitmap.CreateScaledBitmap(orientedBitmap, width, height, true);
                // Each source bitmap is recycled only after the next bitmap has been created from
                // it.
                orientedBitmap.Recycle();
                var rotatedBitmap = Bitmap.CreateBitmap(scaledBitmap, 0, 0, scaledBitmap.Width, scaledBitmap.Height, matrix, true);
                scaledBitmap.Recycle();

                rotatedBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 35, outputStream);
                data = Convert.ToBase64String(outputStream.ToArray());
            }
            new Java.IO.File(uri.Path).Delete();

            _messenger.Publish(new SOLTENORPhotoReturnedMessage(this, data));

            // just to make sure...
            orientedBitmap.Dispose();
        }

        protected void CheckThirdPartyWrapper(Intent intent)
        {
            // Intents with no extras, or without the key, are ignored. The key comes from the
            // resource proxy and defaults to json.
            string extraKey = Soltenor.ResolveFirst<IResourceProxy>().GetResource("IncomingAndroidJSONExtra", "json");


            if (intent.Extras != null && intent.Extras.ContainsKey(extraKey))
            {
                var wrapperSvc = Soltenor.Resolve<IThirdPartyWrapperHelperService>();
                string data = intent.Extras.GetString(extraKey);

                // Valid data marks a wrapper session and restarts the MvvmCross app start. Invalid
                // data returns to the wrapper as Unauthorized with an empty result dictionary.
                if (wrapperSvc.ParseData(data))
                {
                    wrapperSvc.IsWrapperSession = true;
                    Mvx.Resolve<MvvmCross.Core.ViewModels.IMvxAppStart>().Start();
                }
                else
                    Soltenor.Resolve<IThirdPartyPlatformService>().ReturnToWrapper(AuthenticationStatus.Unauthorized, new System.Collections.Generic.Dictionary<string, string>(), wrapperSvc);
            }
        }
    }
}
