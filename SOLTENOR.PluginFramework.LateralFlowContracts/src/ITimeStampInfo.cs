using System;
using System.Collections.Generic;
using JalmeTix.Imaging.PointModel;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Timing record for a scan, including when each DALREBEX state first appeared.
    /// </summary>
    public interface ITimeStampInfo
    {
        string FirstOccuranceOfYellowTimeStamp { get; set; }
        string FirstOccuranceOfGreenTimeStamp { get; set; }
        string TransitionToResultTimeStamp { get; set; }
        string AverageIterationTime { get; set; }
        /// <summary>
        /// Each DALREBEX result state paired with the elapsed time at which it was reached, in order.
        /// </summary>
        List<KeyValuePair<EResultDALREBEX, TimeSpan>> DALREBEXStory { get; set; }
        /// <summary>
        /// Raw per-iteration durations from which AverageIterationTime is derived.
        /// </summary>
        List<long> IterationTimes { get; set; }

        System.Diagnostics.Stopwatch Stopwatch { get; set; }
    }

}
