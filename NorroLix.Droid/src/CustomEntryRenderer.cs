/*
 * Extends the framework entry renderer and, after the base has handled an element change, centres
 * the native text when the new element is a SOLTENORCustomEntry.
 */
using Android.Content;
using SOLTENOR.PluginFramework.Base.Droid;
using Xamarin.Forms.Platform.Android;
using SOLTENOR.PluginFramework;
using Android.Views;

namespace NorroLix.Droid
{
    using Entry = Xamarin.Forms.Entry;

    public class CustomEntryRenderer : SOLTENOR.PluginFramework.Base.Droid.CustomEntryRenderer
    {

        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Only SOLTENORCustomEntry elements are centred; plain Entry elements keep the base
            // styling.
            var entry = e.NewElement as SOLTENORCustomEntry;
            // Control is null before the native view exists, and the cast yields null on detach or
            // for any other Entry type.
            if (Control != null && entry != null)
            {
                Control.TextAlignment = Android.Views.TextAlignment.Center;
                Control.Gravity = Android.Views.GravityFlags.CenterHorizontal;
            }
        }

    }
}
