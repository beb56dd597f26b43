// Stand-in for Mono.Android's Android.App: the application context, activities and their attribute, and the
// results an activity hands back.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public string Theme { get; set; }

        public bool Exported { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        private static Application _instance;
        private Java.Lang.Object _alarmManager;
        private Java.Lang.Object _notificationManager;
        private Java.Lang.Object _audioManager;

        internal static Application Instance
        {
            get
            {
                lock (typeof(Application))
                {
                    return _instance ?? (_instance = new Application());
                }
            }
        }

        /// <summary>The application's context, alive as long as the process.</summary>
        public static Context Context => Instance;

        /// <summary>The app's package: the name of the assembly holding the launcher activity.</summary>
        internal string AppPackageName { get; set; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

        internal Resources AppResources { get; } = new Resources();

        internal AssetManager AppAssets { get; } = new AssetManager();

        internal ContentResolver AppContentResolver { get; } = new ContentResolver();

        internal Java.Lang.Object SystemService(string name)
        {
            lock (this)
            {
                switch (name)
                {
                    case AlarmService:
                        return _alarmManager ?? (_alarmManager = new AlarmManager());
                    case NotificationService:
                        return _notificationManager ?? (_notificationManager = new NotificationManager());
                    case AudioService:
                        return _audioManager ?? (_audioManager = new Android.Media.AudioManager());
                    case KeyguardService:
                        return new KeyguardManager();
                    default:
                        return null;
                }
            }
        }
    }

    public class Activity : Context
    {
        private View _contentView;

        public Intent Intent { get; set; }

        public Application Application => Application.Instance;

        /// <summary>
        /// Android's getBaseContext returns the activity's own base context, not the Application;
        /// in this stub it is the single Application object.
        /// </summary>
        public Context BaseContext => Application.Instance;

        public Window Window { get; } = new Window();

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        public bool IsFinishing { get; internal set; }

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        /// <summary>
        /// These life-cycle callbacks do nothing here, so an override that skips the base call goes
        /// unnoticed. Android, by contrast, throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>Back with nothing else to handle it closes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityHost.Start(this, intent, requestCode);
        }

        public virtual void Finish()
        {
            ActivityHost.Finish(this);
        }

        /// <summary>The stand-in has no layout inflater (its screen is the text screen): the layout id is kept only.</summary>
        public virtual void SetContentView(int layoutResID)
        {
            ContentLayoutId = layoutResID;
            _contentView = null;
        }

        public virtual void SetContentView(View view)
        {
            _contentView = view;
        }

        internal int ContentLayoutId { get; private set; }

        /// <summary>Searches the content view for the view with this id; null when there is none.</summary>
        public T FindViewById<T>(int id) where T : View
        {
            return _contentView?.FindById(id) as T;
        }

        internal void PerformCreate(Bundle state) => OnCreate(state);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
