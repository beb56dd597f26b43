/*
 * Abstract MvvmCross splash activity for Xamarin.Forms apps. Each constructor stores a factory for
 * the Forms application in a static property for later use. When MvvmCross initialization
 * completes, it starts MvxNavigationActivity, forwards the incoming JSON extra if one came in, and
 * finishes itself.
 */
using System;
using Android.App;
using Android.Content;
using MvvmCross.Core.Platform;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using SOLTENOR.PluginFramework.BaseContracts;
using Android.Net;
using SOLTENORDroid.PluginFramework.Utils;
using MvvmCross.Platform;
using SOLTENOR.PluginFramework.Base;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /*
       * A simple splash screen - all it does is to start the main activity
       * Of course, you can customise this...
       */
    public abstract class MvxFormsSplashScreenActivity : MvxSplashScreenActivity
    {
        /// <summary>
        /// Static, so the factory given to the most recent constructor is what remains set.
        /// </summary>
        public static Func<Xamarin.Forms.Application> Application { get; private set; }

        /// <summary>
        /// Passes resource id 0 to the base splash activity.
        /// </summary>
        protected MvxFormsSplashScreenActivity(Func<Xamarin.Forms.Application> application) : base(0)
        {
            Application = application;
        }

        protected MvxFormsSplashScreenActivity(int resourceId, Func<Xamarin.Forms.Application> application) : base(resourceId)
        {
            Application = application;
        }

        public override void InitializationComplete()
        {
            Intent intent = new Intent(this, typeof(MvxNavigationActivity));            
            var resproxy = Soltenor.ResolveFirst<IResourceProxy>();

            // The extra key comes from a string resource, so the same key is read here and written
            // to the new intent.
            var incomingJsonExtraKey = Resources.GetString(Resource.String.incoming_json_extra);

            if (Intent.HasExtra(incomingJsonExtraKey))
                intent.PutExtra(incomingJsonExtraKey, Intent.GetStringExtra(incomingJsonExtraKey));

            StartActivity(intent);            

            // Finishing removes the splash from the back stack once navigation has started.
            this.Finish();
        }
    }
}
