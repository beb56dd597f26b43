/*
 * Gives the app two storage roots. Public paths sit under the external storage directory, and
 * private paths sit under the Personal special folder. Each file method combines its root with the
 * given name.
 */
using System;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using SOLTENOR.PluginFramework.Base;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class DocumentsPathSourceAndroid : IDocumentsPathSourceService
    {
        public string DocumentsPath => Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;

        public string PrivateDocumentPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        public string GetPublicFilePath(string fileName)
        {
            // Path.Combine returns fileName unchanged when fileName is itself an absolute path.
            return System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, fileName);
        }

        public string GetPrivateFilePath(string fileName)
        {
            // The root is looked up again on each call, not cached.
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);
        }
    }
}
