// Namespaces of the app that its Android project imports and that hold nothing it uses.
namespace NorroLix.Core.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace NorroLix.Core.Settings
{
    internal static class NamespaceMarker
    {
    }
}
