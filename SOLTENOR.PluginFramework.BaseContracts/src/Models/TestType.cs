/*
 * Concrete ITestType with a public setter on every member, so a deserialiser can fill it from the
 * multitest file; MultiTestJsonDataModel.Tests holds a list of these.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A test as the multitest JSON file gives it.
    /// </summary>
    public class TestType : ITestType
    {
        public string TestName { get; set; }

        public string InterpreterAgent { get; set; }

        /// <summary>
        /// Read-only through ITestType, unlike the three file versions that the interface also lets
        /// callers set.
        /// </summary>
        public string MultiTestFileVersion { get; set; }

        public string TestDALREBEXModelFile { get; set; }

        public string TestDALREBEXModelFileVersion { get; set; }

        public string TestDALREBEXClassifierFile { get; set; }

        public string TestDALREBEXClassifierFileVersion { get; set; }

        public string TestInterpretationConfigurationFile { get; set; }

        public string TestInterpretationConfigurationFileVersion { get; set; }

        public string TestProfileModelFile { get; set; }

        public List<string> TestColourClassifierFile { get; set; }

        public float[] ReaderResolution { get; set; }

        /// <summary>
        /// Like the other bool members, this stays false unless the file sets it.
        /// </summary>
        public bool EnableFlashToggle { get; set; }

        public bool FlashRequired { get; set; }

        public bool CameraMacroFocusRequired { get; set; }

        /// <summary>
        /// Nullable, so a missing count stays null and can be told apart from zero.
        /// </summary>
        public int? FramesToCapture { get; set; }

        public bool SaveFullImage { get; set; }

        /// <summary>
        /// Both bounds are non-nullable floats, so each one stays 0 when it is not set.
        /// </summary>
        public float TestDALREBEXMinConformanceProbability { get; set; }

        public float TestDALREBEXMaxConformanceProbability { get; set; }

        public string ProfileExtractionMode { get; set; }

        /// <summary>
        /// A jagged array, so each strip has its own inner array; a missing value stays null.
        /// </summary>
        public int[][] ProfileExtractionInfo { get; set; }

        public int[] ProfileControlLevels { get; set; }

        public int PolynomialBaselineOrder { get; set; }

        public bool ProfileAlignment { get; set; }

        public bool ControlLineCorrection { get; set; }
    }
}
