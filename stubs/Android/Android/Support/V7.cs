// Stand-in for the Android support library v7 (Android.Support.V7.*): the app-compat activity, toolbar and text
// view the Forms activity and renderers use.
using System;
using Android.Content;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public class NavigationClickEventArgs : EventArgs
        {
        }
    }

    public class AppCompatTextView : Android.Widget.TextView
    {
        public AppCompatTextView(Context context) : base(context)
        {
        }
    }
}
