/*
 * Synchronous file checks, deletes and writes of text or bytes; the check and the delete return a
 * bool.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IFileService
    {
        bool FileExists(string filePath);
        bool DeleteFile(string filePath);
        void WriteAllText(string filePath, string content);
        void WriteAllBytes(string filePath, byte[] content);
    }
}
