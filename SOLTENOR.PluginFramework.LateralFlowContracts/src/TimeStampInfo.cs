/*
 * Collects the timing for a result: four string timestamps and averages that are stored, plus
 * in-memory lists of EResultDALREBEX states with their TimeSpans, per-iteration times and a
 * Stopwatch.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using JalmeTix.Imaging.PointModel;
using SQLite;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class TimeStampInfo : ITimeStampInfo
    {
        /// <summary>
        /// Creates the stopwatch and both lists so callers can add to them straight away; the
        /// Stopwatch is created but not started.
        /// </summary>
        public TimeStampInfo()
        {

            Stopwatch = new Stopwatch();
            DALREBEXStory = new List<KeyValuePair<EResultDALREBEX, TimeSpan>>();
            IterationTimes = new List<long>();
        }

        public string FirstOccuranceOfYellowTimeStamp { get; set; }

        public string FirstOccuranceOfGreenTimeStamp { get; set; }

        public string TransitionToResultTimeStamp { get; set; }

        public string AverageIterationTime { get; set; }

        /// <summary>
        /// This list, IterationTimes and the Stopwatch are ignored, so only the four strings are
        /// stored as columns.
        /// </summary>
        [Ignore]
        public List<KeyValuePair<EResultDALREBEX, TimeSpan>> DALREBEXStory { get; set; }

        [Ignore]
        public List<long> IterationTimes { get; set; }

        [Ignore]
        public Stopwatch Stopwatch { get; set; }

    }
}
