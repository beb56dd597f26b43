using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// Reference strip profiles, one per model value, with the variance of each profile sample.
    /// JSON: { "values": [v0, v1, ...], "profiles": [[...], [...], ...], "variances": [[...], ...] },
    /// with one profile and one variance row per value, all rows of the same length.
    /// </summary>
    public class ProfileModel
    {
        public ProfileModel(string json)
        {
            JObject jsonRoot = JObject.Parse(json);

            Values = jsonRoot["values"].ToObject<List<float>>();
            Profiles = jsonRoot["profiles"].ToObject<List<float[]>>();
            Variances = jsonRoot["variances"].ToObject<List<float[]>>();

            BindingValues = Values.ToArray();
            BindingProfiles = Flatten(Profiles);
            BindingVariances = Flatten(Variances);
        }

        public List<float> Values { get; private set; }

        /// <summary>
        /// Profiles[j][i]: sample i of the profile for Values[j].
        /// </summary>
        public List<float[]> Profiles { get; private set; }

        /// <summary>
        /// Variances[j][i]: variance of sample i of the profile for Values[j].
        /// </summary>
        public List<float[]> Variances { get; private set; }

        /// <summary>
        /// Values as one array, for native binding.
        /// </summary>
        public float[] BindingValues { get; private set; }

        /// <summary>
        /// Profiles row after row in one array, for native binding.
        /// </summary>
        public float[] BindingProfiles { get; private set; }

        /// <summary>
        /// Variances row after row in one array, for native binding.
        /// </summary>
        public float[] BindingVariances { get; private set; }

        private static float[] Flatten(List<float[]> rows)
        {
            List<float> flat = new List<float>();
            foreach (float[] row in rows)
            {
                flat.AddRange(row);
            }
            return flat.ToArray();
        }
    }
}
