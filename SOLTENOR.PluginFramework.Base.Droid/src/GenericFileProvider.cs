/*
 * Subclass of the support FileProvider that adds no members of its own.
 */
using Android.Support.V4.Content;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class GenericFileProvider : FileProvider
    {
    }
}
