/*
 * Implements the file-service contract on Android as thin wrappers over System.IO.File, reading
 * and writing text as UTF-8. Paths are passed straight through, so relative paths resolve against
 * the process's current directory. Exceptions from the underlying calls, such as a missing file or
 * directory, reach the caller unchanged. DeleteFile and CopyFile check that the source exists
 * first and report a missing one by returning false.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System.IO;
using System.Text;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class FileService : IFileService
    {
        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath, Encoding.UTF8);
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public string[] ReadAllLines(string filePath)
        {
            return File.ReadAllLines(filePath, Encoding.UTF8);
        }

        public void WriteAllText(string filePath, string content)
        {
            File.WriteAllText(filePath, content, Encoding.UTF8);
        }

        public void WriteAllBytes(string filePath, byte[] content)
        {
            File.WriteAllBytes(filePath, content);
        }

        public void WriteAllLines(string filePath, string[] content)
        {
            File.WriteAllLines(filePath, content, Encoding.UTF8);
        }

        public void AppendAllText(string filePath, string content)
        {
            File.AppendAllText(filePath, content, Encoding.UTF8);
        }

        public void AppendAllLines(string filePath, string[] content)
        {
            File.AppendAllLines(filePath, content, Encoding.UTF8);
        }

        /// <summary>
        /// Appends when the file exists and creates it otherwise. The caller owns the returned
        /// writer and must dispose it to flush and close the file.
        /// </summary>
        public StreamWriter GetFileWriter(string filePath)
        {
            if (File.Exists(filePath))
                return File.AppendText(filePath);
            else
                return File.CreateText(filePath);
        }

        /// <summary>
        /// Opens the file for UTF-8 reading and the caller disposes the reader; a missing file
        /// throws rather than returning null.
        /// </summary>
        public StreamReader GetFileReader(string filePath)
        {
            return File.OpenText(filePath);
        }

        /// <summary>
        /// The result says whether there was a file to delete.
        /// </summary>
        public bool DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                return true;
            }
            else
                return false;
        }

        public bool CopyFile(string filePath, string newPath, bool overwrite = false)
        {
            // Copies by reading the whole source into memory and writing it to newPath, so the
            // full file is held in memory during the copy.
            if (File.Exists(filePath))
            {
                byte[] bytes = File.ReadAllBytes(filePath);
                File.WriteAllBytes(newPath, bytes);
                return true;
            }
            else
                return false;
        }
    }
}
