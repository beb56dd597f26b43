/*
 * Maps a file name to a full path in public or private storage.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IDocumentsPathSourceService
    {
        string GetPublicFilePath(string fileName);
        string GetPrivateFilePath(string fileName);
    }
}
