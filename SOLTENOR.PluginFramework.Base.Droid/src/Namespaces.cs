// Namespaces that SOLTENOR.PluginFramework.Base.Droid's files import and that hold nothing these files use.
namespace SOLTENOR.PluginFramework.Droids.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace SOLTENORDroid.PluginFramework.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace SOLTENOR.PluginFramework.Droid
{
    internal static class NamespaceMarker
    {
    }
}
