namespace JalmeTix.Imaging.Utils
{
    /// <summary>
    /// Placeholder: JalmeTix.Imaging.Android imports this namespace but uses nothing from it.
    /// </summary>
    internal static class UtilsNamespace
    {
    }
}
