using System.Reflection;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The running app and its assembly, set by the app at start so that plug-ins can reach its
    /// resources, main page and embedded files.
    /// </summary>
    public static class SOLTENORApplicationCore
    {
        public static Xamarin.Forms.Application Application { get; set; }

        public static Assembly Assembly { get; set; }
    }
}
