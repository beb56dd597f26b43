/*
 * Read-only strings naming this build, app, version, title and imaging library version.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IBuildInformation
    {
        string BuildId { get; }
        string AppId { get; }
        string VersionId { get; }
        string AppTitle { get; }
        string SOLTENORImagingVersion { get; }
    }
}
