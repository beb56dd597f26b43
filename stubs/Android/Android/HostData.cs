// Stand-in helper for the Android device's storage: where the stand-in keeps what Android keeps on the device
// (shared preferences, the key store, external storage), and how device parts report what they are asked.
using System;
using System.IO;

namespace Android
{
    internal static class HostData
    {
        /// <summary>The folder named by NORROLIX_DATA, or NorroLix under the user's local app data.</summary>
        internal static string Directory
        {
            get
            {
                string dir = System.Environment.GetEnvironmentVariable("NORROLIX_DATA");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "NorroLix");
                }

                System.IO.Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static string SubDirectory(string name)
        {
            string dir = Path.Combine(Directory, name);
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A device part (ringer, notifications, permissions, ...) tells what it was asked.</summary>
        internal static void Report(string part, string what)
        {
            Util.Log.Write("I", part, what);
        }
    }
}
