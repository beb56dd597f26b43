/*
 * Holds a point model as plain data. A model lists control lines, points with normals, strip
 * regions, a second strip list and digit regions, and each digit region holds its own strip
 * descriptions. Every constructor fills its lists with empty ones, so new objects can be appended
 * to at once, though the setters and public fields still allow replacing them. Strip correction
 * settings start unset and count as usable only once ValidSetup returns true.
 */
using System.Collections.Generic;

namespace JalmeTix.Imaging.PointModel
{
    public class Model
    {
        public Model()
        {
            ControlLine = new List<int[]>();
            PointCollection = new List<PointInfo>();
            StripInfoCollection = new List<StripInfo>();
            SvtInfoCollection = new List<StripInfo>();
            DigitCollection = new List<DigitInfo>();
        }

        public List<int[]> ControlLine { get; set; }

        public List<PointInfo> PointCollection { get; set; }

        public List<StripInfo> StripInfoCollection { get; set; }

        /// <summary>
        /// Uses the same StripInfo type as StripInfoCollection, so entries here carry the same
        /// corner, profile region and correction fields.
        /// </summary>
        public List<StripInfo> SvtInfoCollection { get; set; }

        public List<DigitInfo> DigitCollection { get; set; }
    }

    public class PointInfo
    {
        public float[] Point { get; set; }

        public float[] Normal { get; set; }
    }

    public class StripInfo
    {
        public string Name;
        public List<float[]> StripCorners;
        public List<int[]> BaselineProfileRegion;
        public List<int[]> ControlProfileRegion;
        public List<int[]> TestProfileRegion;
        public int SamplesRows;
        public int SamplesCols;
        public ControlCorrectionParameters ControlCorrectionParams;

        public StripInfo()
        {
            BaselineProfileRegion = new List<int[]>();
            ControlProfileRegion = new List<int[]>();
            TestProfileRegion = new List<int[]>();
            StripCorners = new List<float[]>();
            ControlCorrectionParams = new ControlCorrectionParameters();
        }
    }

    public class DigitInfo
    {
        public string RegionName;
        /// <summary>
        /// A digit region's areas reuse the strip layout, each with its own corners, profile
        /// regions and correction settings.
        /// </summary>
        public List<StripInfo> RegionAreas;

        public DigitInfo()
        {
            RegionAreas = new List<StripInfo>();
        }

    }

    public class ControlCorrectionParameters
    {

        public ControlCorrectionParameters()
        {
            // MinValue and MaxValue act as "not set" markers, which ValidSetup rejects.
            Trim = int.MinValue;
            DivProfile = int.MinValue;
            StepSearch = int.MinValue;
            // Read as lower limit then upper limit; ValidSetup needs both markers replaced before
            // the pair counts as set.
            SearchLimits = new int[] { int.MinValue, int.MaxValue };
            MinFitPerc = float.MinValue;
            Method = null;
        }
        public int Trim;
        public int DivProfile;
        public int StepSearch;
        public int[] SearchLimits;
        public float MinFitPerc;
        public string Method;
        public bool ValidSetup // true if all params are set, false otherwise
        {
            get
            {
                // Every field has to pass its check. Method must be non-null and the upper search
                // limit has to be positive.
                bool trimSet = Trim >= 0,
                      divProfileSet = DivProfile >= 1,
                      stepSearchSet = StepSearch >= 1,
                      hasTwoLimits = SearchLimits.Length == 2,
                      limitsSet = SearchLimits[1] > 0 && SearchLimits[1] != int.MaxValue && SearchLimits[0] != int.MinValue,
                      minFitPercSet = MinFitPerc >= 0,
                      methodSet = Method != null;

                // Example: Trim 0, DivProfile 1, StepSearch 1, SearchLimits {-5, 20}, MinFitPerc 0
                // and a non-null Method pass, because the lower limit may be negative;
                // SearchLimits {0, 0} fails because the upper limit must be above zero.
                if (!trimSet || !divProfileSet || !stepSearchSet || !limitsSet || !hasTwoLimits || !minFitPercSet || !methodSet)
                {
                    return false;
                }

                return true;
            }
        }
    }

}
