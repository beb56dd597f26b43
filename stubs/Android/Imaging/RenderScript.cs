// Stand-in for Mono.Android's Android.Renderscripts.RenderScript: the context that JalmeTix.Imaging.Android hands to its image ops. There
// is no RenderScript runtime here; the ops that take it do their work in managed code.
using Android.Content;

namespace Android.Renderscripts
{
    [Android.Runtime.Register("android/renderscript/RenderScript")]
    public class RenderScript : Java.Lang.Object
    {
        private RenderScript(Context ctx)
        {
            ApplicationContext = ctx;
        }

        public Context ApplicationContext { get; }

        public static RenderScript Create(Context ctx)
        {
            return new RenderScript(ctx);
        }
    }
}
