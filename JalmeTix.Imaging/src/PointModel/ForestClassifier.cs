/*
 * Evaluates an ensemble of binary decision trees stored as linked TreeNode objects. A node with a
 * non-negative Feature is a split: the input value at that index goes to Children[0] when it is <=
 * Threshold, otherwise to Children[1]. A negative Feature marks a leaf. For classification, each
 * tree votes for the argmax of its leaf's Value, and votes divided by the tree count give
 * frequencies that Predict maps to a Classes name. For regression, leaf Value[0] is averaged over
 * all trees for each fixed-size slice of the input. IsRegressor decides which prediction methods
 * may be called.
 */
using System;
using System.Collections.Generic;


namespace JalmeTix.Imaging.PointModel
{
    public class TreeNode
    {
        public float Error { get; set; }

        public int Samples { get; set; }

        public int Feature { get; set; }

        public float Threshold { get; set; }

        public float[] Value { get; set; }

        public string Label { get; set; }

        public string Type { get; set; }

        public TreeNode[] Children { get; set; }
    }

    public class ForestClassifier
    {
        public ForestClassifier()
        {
            TreeList = new List<TreeNode>();
        }
        public string[] Classes { get; set; }

        public List<TreeNode> TreeList { get; set; }

        public bool IsRegressor { get; set; }
        public string Predict(float[] vector)
        {
            if (IsRegressor)
                throw new InvalidOperationException("Can't predict class on Random Forest Regressor Classifier");

            float[] classFrequency = PredictProbability(vector);
            int maxIdx = GetMaxIdx(classFrequency);
            return Classes[maxIdx];
        }

        public float[] PredictProbability(float[] vector)
        {
            if (IsRegressor)
                throw new InvalidOperationException("Can't predict class probabilities on Random Forest Regressor Classifier");

            int treeCount = TreeList.Count;
            // The number of classes is taken from the first tree's root Value length, so an empty
            // TreeList makes this index throw.
            float[] classFrequency = new float[TreeList[0].Value.Length];
            for (int treeId = 0; treeId < treeCount; treeId++)
            {
                TreeNode root = TreeList[treeId];

                while (root.Feature >= 0)
                {
                    if (Convert.ToDouble(vector[root.Feature]) <= root.Threshold)
                    {
                        root = root.Children[0];
                    }
                    else
                    {
                        root = root.Children[1];
                    }
                }

                int maxIdx = GetMaxIdx(root.Value);

                // GetMaxIdx returns -1 when no element exceeds Single.MinValue, for example an
                // empty Value. Such a tree casts no vote but still counts in the divisor below.
                if (maxIdx >= 0)
                {
                    classFrequency[maxIdx]++;
                }

            }
            for (int i = 0; i < classFrequency.Length; i++)
            {
                // Example: 5 trees voting 3 and 2 for two classes give frequencies [0.6, 0.4].
                classFrequency[i] = classFrequency[i] / (float)treeCount;
            }
            return classFrequency;
        }

        public float[] PredictRegression(float[] vector, int unitVectorSize)
        {
            if (!IsRegressor)
                throw new InvalidOperationException("Can't predict regression on Random Forest Classifier");

            int treeCount = TreeList.Count;
            // Integer division: a 12-element vector with unitVectorSize 4 yields 3 predictions,
            // and any remainder elements are ignored. Each slice's features are offset by i *
            // unitVectorSize.
            int vectorLength = vector.Length / unitVectorSize;
            float[] predictedValue = new float[vectorLength];

            for (int i = 0; i < vectorLength; i++)
            {
                float prediction = 0;
                for (int treeId = 0; treeId < treeCount; treeId++)
                {
                    TreeNode root = TreeList[treeId];

                    while (root.Feature >= 0)
                    {
                        // The feature is compared with its full value, as in the
                        // classifier path.
                        if (Convert.ToDouble(vector[i*unitVectorSize + root.Feature]) <= root.Threshold)
                        {
                            root = root.Children[0];
                        }
                        else
                        {
                            root = root.Children[1];
                        }
                    }

                    float value = root.Value[0];
                    prediction += value;

                }
                // Example: three trees with leaf values 1, 2 and 6 give a prediction of 3.
                predictedValue[i] = prediction / treeCount;
            }
            return predictedValue;
        }

        public int GetMaxIdx(float[] array)
        {
            int maxIdx = -1;
            float maxVal = Single.MinValue;
            for (int i = 0, len = array.Length; i < len; i++)
            {
                // The strict comparison keeps the first index on ties, so [2, 5, 5] gives 1.
                if (array[i] > maxVal)
                {
                    maxVal = array[i];
                    maxIdx = i;
                }
            }
            return maxIdx;
        }
    }
}
