/*
 * Declares a class with only a parameterless constructor and no members or state.
 */
namespace SOLTENOR.Plugin.AppCompatibility
{
    public class AppCompatabilityDownload
    {
        public AppCompatabilityDownload() { }
    }
}
