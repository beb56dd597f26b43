// Stand-in for Xamarin.Forms.Platform.Android.AppCompat's renderer bases that SOLTENOR.PluginFramework.Base.Droid derives from.
using System.Threading.Tasks;
using global::Android.Content;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class CarouselPageRenderer : VisualElementRenderer<CarouselPage>
    {
        public CarouselPageRenderer(Context context) : base(context)
        {
        }
    }

    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The page is pushed by Xamarin.Forms' own navigation; with no native fragments to switch there is
        /// nothing left to do, so the push is complete.
        /// </summary>
        protected virtual Task<bool> OnPushAsync(Page view, bool animated)
        {
            return Task.FromResult(true);
        }
    }
}
