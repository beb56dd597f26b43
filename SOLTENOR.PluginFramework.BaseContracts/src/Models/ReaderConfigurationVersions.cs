/*
 * Four version strings whose names match ITestType's version properties; BaseResult stores this
 * object as JSON text beside an ignored property, and PortalApiModel carries it as an object.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Versions of the configuration files a result was read with.
    /// </summary>
    public class ReaderConfigurationVersions
    {
        /// <summary>
        /// Leaves every version null, for code that fills the properties after construction, such
        /// as deserialisation.
        /// </summary>
        public ReaderConfigurationVersions()
        {
        }

        /// <summary>
        /// Takes the versions in the same order as the properties below; the arguments are stored
        /// unchecked, so a null argument stays null.
        /// </summary>
        public ReaderConfigurationVersions(string multiTestFileVersion, string testDALREBEXModelFileVersion,
            string testDALREBEXClassifierFileVersion, string testInterpretationConfigurationFileVersion)
        {
            MultiTestFileVersion = multiTestFileVersion;
            TestDALREBEXModelFileVersion = testDALREBEXModelFileVersion;
            TestDALREBEXClassifierFileVersion = testDALREBEXClassifierFileVersion;
            TestInterpretationConfigurationFileVersion = testInterpretationConfigurationFileVersion;
        }

        public string MultiTestFileVersion { get; set; }

        public string TestDALREBEXModelFileVersion { get; set; }

        public string TestDALREBEXClassifierFileVersion { get; set; }

        public string TestInterpretationConfigurationFileVersion { get; set; }
    }
}
