namespace JalmeTix.Imaging.Utils
{
    /// <summary>
    /// Placeholder: 049 imports this namespace but uses nothing from it.
    /// </summary>
    internal static class UtilsNamespace
    {
    }
}
