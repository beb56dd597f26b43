namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Per-sample outcome of colour analysis. The vector and probability arrays may be null.
    /// </summary>
    public class ColourResult
    {
        public string Name { get; set; } // name of the sample, for multiplex tests ie fitc, dig1, horse
        public string Classification { get; set; } // Positive, Weak, Negative etc
        public float[] MeasurementVector { get; set; }
        public float[] ClassProbability { get; set; }

        public ColourResult()
        {
        }
    }
}
