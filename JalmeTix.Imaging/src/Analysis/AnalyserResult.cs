using System.Collections.Generic;

namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// Line measurements of one strip profile: control line height and position, and per test
    /// line its height, position and T/C ratio.
    /// </summary>
    public class AnalyserResult
    {
        public float[] Profile { get; set; }

        public float[] Baseline { get; set; }

        public float CLineHeight { get; set; }

        public float CLinePosition { get; set; }

        public List<float> TLineHeight { get; set; }

        public List<float> TLinePosition { get; set; }

        public List<float> TCRatio { get; set; }
    }
}
