using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// One test of the multitest file: its configuration files, camera and analysis settings.
    /// The file versions are filled in as the files are loaded.
    /// </summary>
    public interface ITestType
    {
        string TestName { get; }

        string InterpreterAgent { get; }

        string MultiTestFileVersion { get; }

        string TestDALREBEXModelFile { get; }

        string TestDALREBEXModelFileVersion { get; set; }

        string TestDALREBEXClassifierFile { get; }

        string TestDALREBEXClassifierFileVersion { get; set; }

        string TestInterpretationConfigurationFile { get; }

        string TestInterpretationConfigurationFileVersion { get; set; }

        string TestProfileModelFile { get; }

        List<string> TestColourClassifierFile { get; }

        /// <summary>
        /// {width, height}; null means 640 x 480.
        /// </summary>
        float[] ReaderResolution { get; }

        bool EnableFlashToggle { get; }

        bool FlashRequired { get; }

        bool CameraMacroFocusRequired { get; }

        int? FramesToCapture { get; }

        bool SaveFullImage { get; }

        float TestDALREBEXMinConformanceProbability { get; }

        float TestDALREBEXMaxConformanceProbability { get; }

        /// <summary>
        /// Name of an EModeExtraction member; null means Standard.
        /// </summary>
        string ProfileExtractionMode { get; }

        /// <summary>
        /// {rows, columns} of the profile samples, one pair per strip.
        /// </summary>
        int[][] ProfileExtractionInfo { get; }

        /// <summary>
        /// {lower, upper} bound of the control profile level.
        /// </summary>
        int[] ProfileControlLevels { get; }

        int PolynomialBaselineOrder { get; }

        bool ProfileAlignment { get; }

        bool ControlLineCorrection { get; }
    }
}
