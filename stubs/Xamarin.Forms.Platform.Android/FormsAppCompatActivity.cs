// Stand-in for Xamarin.Forms.Platform.Android's Forms activities: FormsAppCompatActivity loads the Forms
// application and hands it the activity's life cycle (start, sleep, resume) and the back button;
// AndroidActivity is the old plain activity base.
using global::Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        private Application _application;
        private bool _started;
        private bool _asleep;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.DescendantAdded += (sender, e) => ExportRendererAttribute.Attach(e.Element);
            application.DescendantRemoved += (sender, e) => ExportRendererAttribute.Detach(e.Element);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && _asleep)
            {
                _asleep = false;
                _application.SendResume();
            }
        }

        protected override void OnPause()
        {
            if (_application != null && _started && !_asleep)
            {
                _asleep = true;
                _application.SendSleep();
            }

            base.OnPause();
        }

        /// <summary>The Forms main page handles back first; otherwise the activity closes.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage != null && _application.MainPage.SendBackButtonPressed())
            {
                return;
            }

            base.OnBackPressed();
        }
    }

    public class AndroidActivity : global::Android.App.Activity
    {
    }
}
