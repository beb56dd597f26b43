/*
 * Turns JSON text into two kinds of objects: a point model and a tree-ensemble classifier.
 * LoadPointModelFile always reads the "control_line" and "points" arrays, so both keys must be
 * present. It then fills the strip, svt and character-region collections only when their keys
 * exist. LoadClassifierFile looks at the first array element for "regressor" and "classes" keys,
 * and uses them to decide where the list of trees sits.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace JalmeTix.Imaging.PointModel
{
    public static class DALREBEXLoader
    {
        public static Model LoadPointModelFile(string jsonString)
        {
            Model pointModel = new Model();

            JObject jsonRoot = JObject.Parse(jsonString);

            JArray ctrlLine = (JArray)jsonRoot["control_line"];
            JArray points = (JArray)jsonRoot["points"];

            pointModel.ControlLine =
                ctrlLine.ToObject<List<int[]>>();

            for (int i = 0; i < points.Count; i++)
            {
                PointInfo pinfo = new PointInfo();
                // Each point entry is a pair: element 0 is the position and element 1 is the
                // normal, and each is converted to a float array.
                pinfo.Point = points[i][0].ToObject<float[]>();
                pinfo.Normal = points[i][1].ToObject<float[]>();
                pointModel.PointCollection.Add(pinfo);
            }

            JArray stripInfo = (JArray)jsonRoot["strip_info"];
            if (stripInfo != null)
            {
                for (int i = 0; i < stripInfo.Count; i++)
                {
                    var curStrip = stripInfo[i].ToObject<StripInfo>();
                    pointModel.StripInfoCollection.Add(curStrip);
                }
            }

            JArray svtInfo = (JArray)jsonRoot["svt_info"];
            if (svtInfo != null)
            {
                for (int i = 0; i < svtInfo.Count; i++)
                {
                    // Svt entries are read into the same StripInfo type as the strips.
                    var curStrip = svtInfo[i].ToObject<StripInfo>();
                    pointModel.SvtInfoCollection.Add(curStrip);
                }
            }

            JObject charInfo = (JObject)jsonRoot["char_info"];
            if (charInfo != null)
            {
                // Each property name of "char_info" becomes a DigitInfo region name, and its value
                // becomes that region's list of StripInfo areas. Regions are added in the order
                // their properties appear in the JSON.
                IList<string> charInfoKeys = charInfo.Properties().Select(p => p.Name).ToList();
                for (int i = 0; i < charInfoKeys.Count; i++)
                {
                    string charRegionName = charInfoKeys[i];
                    var curChar = charInfo[charRegionName].ToObject<List<StripInfo>>();
                    pointModel.DigitCollection.Add(new DigitInfo()
                    {
                        RegionAreas = curChar,
                        RegionName = charRegionName
                    });
                }
            }

            return pointModel;
        }

        public static ForestClassifier LoadClassifierFile(string jsonClfFile)
        {
            var jsonRoot = JArray.Parse(jsonClfFile);
            ForestClassifier forestClassifier = new ForestClassifier();
            
            // Only the presence of the key matters, so a "regressor" entry with any value marks
            // the forest as a regressor.
            bool isRegressorClassifier = jsonRoot[0]["regressor"] != null;
            if (isRegressorClassifier)
            {
                forestClassifier.IsRegressor = true;
            }
            else
            {
                forestClassifier.IsRegressor = false;
            }

            // With a header element that has "classes" or "regressor", the trees are the array's
            // second element. Without one, the whole array is the tree list.
            if (jsonRoot[0]["classes"] != null)
            {
                // The text of the "classes" value is split on commas, so class indexes follow that
                // text's order.
                forestClassifier.Classes = (jsonRoot[0]["classes"]).ToString().Split(',');
                forestClassifier.TreeList = jsonRoot[1].ToObject<List<TreeNode>>();
            }

            else if(isRegressorClassifier)
                forestClassifier.TreeList = jsonRoot[1].ToObject<List<TreeNode>>();

            else
                forestClassifier.TreeList = jsonRoot.ToObject<List<TreeNode>>();

            return forestClassifier;
        }
    }
}
