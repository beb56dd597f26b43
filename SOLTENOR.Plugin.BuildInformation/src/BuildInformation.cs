/*
 * Reads the running app's build number, version, package name and display name from
 * Xamarin.Essentials when the object is built. It then gets the packages XML text from the
 * resolved IDeviceEssentialsService and scans it for the SOLTENOR.Imaging package version. The
 * setters are private, so every value is fixed once the constructor ends.
 */
using System.Xml;
using System.IO;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Essentials;
using SOLTENOR.PluginFramework;
namespace SOLTENOR.Plugin.BuildInformation
{
    public class BuildInformation : SOLTENORPluginClass, IBuildInformation
    {
        public BuildInformation()
        {
            BuildId = AppInfo.BuildString;
            VersionId = AppInfo.VersionString;
            AppId = AppInfo.PackageName;
            AppTitle = AppInfo.Name;
            var packagesFile = Soltenor.Resolve<IDeviceEssentialsService>().PackagesFileString;
            // Stays null when no package element matches, and malformed XML throws out of the
            // constructor.
            SOLTENORImagingVersion = ParsePackagesFile(packagesFile);
        }
        public string BuildId { get; private set; }
        public string AppId { get; private set; }
        public string VersionId { get; private set; }
        public string AppTitle { get; private set; }

        public string SOLTENORImagingVersion { get; private set; }

        private readonly string _SOLTENOR_IMAGING_PACKAGE_NAME = "SOLTENOR.Imaging";

        public string ParsePackagesFile(string content)
        {
            string _version = null;

            using (XmlReader reader = XmlReader.Create(new StringReader(content)))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "package":
                                // The match is exact and case-sensitive, and an element with no id
                                // attribute gives null, so it is skipped.
                                if (reader["id"] == _SOLTENOR_IMAGING_PACKAGE_NAME)
                                {
                                    // The loop keeps going after a match, so the last match wins:
                                    // entries at 1.0 then 1.2 give 1.2.
                                    _version = reader["version"];
                                }
                                break;
                        }
                    }
                }
            }
            return _version;
        }
    }
}
