using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Represents a result from a colour results interpreter
    /// </summary>
    public interface IColourFinalResult
    {
        /// <summary>
        /// The single label for the result as a whole, drawn from the individual colour results.
        /// </summary>
        string FinalClassification { get; set; }

        List<ColourResult> Results { get; set; }
    }

    /// <summary>
    /// Represents a result from a colour results interpreter
    /// </summary>
    public interface IColourResult
    {
        string Name { get; set; }

        string Classification { get; set; }

        /// <summary>
        /// The measured values given to the colour classifier.
        /// </summary>
        float[] MeasurementVector { get; set; }

        /// <summary>
        /// One probability per class, in the same order as the classifier's classes.
        /// </summary>
        float[] ClassProbability { get; set; }
    }
}
