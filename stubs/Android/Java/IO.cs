// Stand-in for Mono.Android's Java.IO.File: a path on the machine's file system.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string pathname)
        {
            _path = pathname;
        }

        public string Path => _path;

        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        /// <summary>Makes the file readable by its owner, or by everyone when ownerOnly is false.</summary>
        public bool SetReadable(bool readable, bool ownerOnly)
        {
            if (!System.IO.File.Exists(_path) || System.OperatingSystem.IsWindows())
            {
                return false;
            }

            UnixFileMode bits = ownerOnly ? UnixFileMode.UserRead : UnixFileMode.UserRead | UnixFileMode.GroupRead | UnixFileMode.OtherRead;
            UnixFileMode mode = System.IO.File.GetUnixFileMode(_path);
            System.IO.File.SetUnixFileMode(_path, readable ? mode | bits : mode & ~bits);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(_path))
            {
                System.IO.File.Delete(_path);
                return true;
            }

            if (Directory.Exists(_path) && Directory.GetFileSystemEntries(_path).Length == 0)
            {
                Directory.Delete(_path);
                return true;
            }

            return false;
        }
    }
}
