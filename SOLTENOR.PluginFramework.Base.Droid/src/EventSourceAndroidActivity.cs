/*
 * Activity that raises the MvvmCross lifecycle events around the matching Android callbacks.
 * Setup-side events (Start, Restart, Resume, NewIntent) fire after the base method has run.
 * Teardown-side events (Pause, Stop, Destroy, SaveInstanceState) fire before it, so subscribers
 * still see the activity in its earlier state. OnCreate raises one event on each side of the base
 * call.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Views;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Activity that raises the MvvmCross lifecycle events
    /// </summary>
    public class EventSourceAndroidActivity : AndroidActivity, IMvxEventSourceActivity, IMvxDisposeSource
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Subscribers get the saved bundle before the base activity restores anything from it.
            CreateWillBeCalled.Raise(this, bundle);
            base.OnCreate(bundle);
            CreateCalled.Raise(this, bundle);
        }

        protected override void OnDestroy()
        {
            // Raised before base teardown, while the activity is still usable.
            DestroyCalled.Raise(this);
            base.OnDestroy();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Raised after the base has handled the new intent.
            NewIntentCalled.Raise(this, intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
            ResumeCalled.Raise(this);
        }

        protected override void OnPause()
        {
            // Pause, Stop and SaveInstanceState all notify before calling the base method.
            PauseCalled.Raise(this);
            base.OnPause();
        }

        protected override void OnStart()
        {
            base.OnStart();
            StartCalled.Raise(this);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            RestartCalled.Raise(this);
        }

        protected override void OnStop()
        {
            StopCalled.Raise(this);
            base.OnStop();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Subscribers can write into outState before the base method saves its own state.
            SaveInstanceStateCalled.Raise(this, outState);
            base.OnSaveInstanceState(outState);
        }

        public override void StartActivityForResult(Intent intent, int requestCode)
        {
            // Every request is announced, with its intent and request code, before the base starts
            // the activity.
            StartActivityForResultCalled.Raise(this, new MvxStartActivityForResultParameters(intent, requestCode));
            base.StartActivityForResult(intent, requestCode);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Subscribers see the result before the base handler runs.
            ActivityResultCalled.Raise(this, new MvxActivityResultParameters(requestCode, resultCode, data));
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void Dispose(bool disposing)
        {
            // DisposeCalled is raised only for an explicit dispose, not when disposing is false.
            if (disposing)
            {
                DisposeCalled.Raise(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribers such as the MvvmCross view lifecycle attach to these events; the overrides
        /// above raise them.
        /// </summary>
        public event EventHandler DisposeCalled;
        public event EventHandler<MvxValueEventArgs<Bundle>> CreateWillBeCalled;
        public event EventHandler<MvxValueEventArgs<Bundle>> CreateCalled;
        public event EventHandler DestroyCalled;
        public event EventHandler<MvxValueEventArgs<Intent>> NewIntentCalled;
        public event EventHandler ResumeCalled;
        public event EventHandler PauseCalled;
        public event EventHandler StartCalled;
        public event EventHandler RestartCalled;
        public event EventHandler StopCalled;
        public event EventHandler<MvxValueEventArgs<Bundle>> SaveInstanceStateCalled;
        public event EventHandler<MvxValueEventArgs<MvxStartActivityForResultParameters>> StartActivityForResultCalled;
        public event EventHandler<MvxValueEventArgs<MvxActivityResultParameters>> ActivityResultCalled;
    }
}
