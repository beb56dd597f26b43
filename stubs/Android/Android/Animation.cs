// Stand-in for Mono.Android's Android.Animation.StateListAnimator (the renderers only clear it).
namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    /// <summary>Placeholder: SOLTENOR.PluginFramework.Base.Droid NotificationService.cs imports this namespace and uses nothing from it.</summary>
    internal static class Placeholder
    {
    }
}
