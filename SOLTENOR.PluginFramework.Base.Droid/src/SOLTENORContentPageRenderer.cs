using Android.Content;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Renderer with no added behaviour, kept so that SOLTENOR content pages have their own
    /// renderer type.
    /// </summary>
    public class SOLTENORContentPageRenderer : PageRenderer
    {
        public SOLTENORContentPageRenderer(Context context) : base(context)
        {
        }
    }
}
