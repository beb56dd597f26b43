using System;
using System.IO;
using System.Collections.Generic;
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.PointModel;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using Emgu.CV;
using System.Text;

namespace JalmeTix.Imaging.Android
{
    /// <summary>
    /// Only the HOG feature layout built here will match what the classifier expects, so size,
    /// cell, block and orientation settings must be the same as those used in training.
    /// </summary>
    public class DigitRecognition
    {
        // PROPERTIES
        public float[] ClassProbability { get; private set; }
        public string ClassPredicted { get; private set; }

        private Size _size; //size of every number sample area;
        private Size _cellSize; //the size in pixels of cells for HOG feature extraction
        private Size _cellsBlock; //number of cells that a block is composed from
        private int _numOrientations; //number of histogram orientations buckets
        /// <summary>
        /// Each region becomes one result string, built by joining the predictions of its sub-areas
        /// in model order.
        /// </summary>
        private int _numRegionsRecognition;
        private ForestClassifier _classifier;
        private float _minProb; //if below then no prediction will be done, likely no digit present
        //DEBUGGING VARIABLES
        private bool _saveDebugImages;
        /// <summary>
        /// Counts calls to RunDigitRecognition, but debug file names use only the area name, so
        /// each save overwrites the previous file.
        /// </summary>
        private int _saveCounter;

        private Model _dalrebexModel;
        private int _numDigits;
        private StringBuilder _strBld;
        private Analyser _analyser;
        /// <summary>
        /// Constructor with the parameters for HOG - feature, regions of interest to recognise, and others.
        /// </summary>
        /// <param name="dalrebexModel">The model containing the region of interest</param>
        /// <param name="classifier">Forest classifier instance</param>
        /// <param name="sizeFeature">Size of the whole image</param>
        /// <param name="cellSize">Size of the cell in pixels</param>
        /// <param name="numOrientations">Number of histogram orientation buckets</param>
        /// <param name="cellsBlock">Number of cells in a block</param>
        /// <param name="minProb">Minimum probability for a prediction to be valid</param>
        /// <param name="saveDebugImages">If true images used for prediction will be saved</param>
        public DigitRecognition(Model dalrebexModel, ForestClassifier classifier, Size sizeFeature, Size cellSize, int numOrientations, Size cellsBlock, float minProb = 0.5f, bool saveDebugImages = false)
        {
            _dalrebexModel = dalrebexModel;
            _classifier = classifier;
            _numDigits = _dalrebexModel.StripInfoCollection.Count;
            _size = sizeFeature;
            _cellSize = cellSize;
            _numOrientations = numOrientations;
            _cellsBlock = cellsBlock;
            _minProb = minProb;
            _numRegionsRecognition = _dalrebexModel.DigitCollection.Count;

            _saveDebugImages = saveDebugImages;
            _saveCounter = 0;
            _strBld = new StringBuilder();
            _analyser = new Analyser();
        }

        /// <summary>
        /// Performs numbers prediction by forest classification based on HOG on multiple areas
        /// as specified by model regions.
        /// 
        /// Warping and extract such regions from the given evrimex image.
        /// </summary>
        /// <param name="evrimexImage">The evrimex image to process and predict numbers of</param>
        /// <param name="H">Homography transformation matrix</param>
        /// <returns>List of recognised numbers, indexes correspond to the model digit collection in order defined in the model.
        /// A '-' in the string indicates no numer has been recognized with the selected min.probability.
        /// </returns>
        public List<string> RunDigitRecognition(EvrimexImage evrimexImage, Matrix H)
        {
            int width = evrimexImage.Width;
            int height = evrimexImage.Height;
            var luminanceArray = evrimexImage.LuminanceArray;


            List<string> predictedNumbers = new List<string>(_numRegionsRecognition);

            for (int i = 0; i < _numRegionsRecognition; i++)
            {
                // The builder is shared by every region, so it is cleared at the start of each
                // one.
                _strBld.Clear();
                List<StripInfo> areaSegmentation = _dalrebexModel.DigitCollection[i].RegionAreas;
                for (int j = 0; j < areaSegmentation.Count; j++)
                {
                    
                    List<float[]> corners = areaSegmentation[j].StripCorners;
                    int numSamplesRows = areaSegmentation[j].SamplesRows;
                    int numSamplesCols = areaSegmentation[j].SamplesCols;
                    string num = GetNumber(H, width, luminanceArray, corners, numSamplesRows, numSamplesCols, areaSegmentation[j].Name);
                    _strBld.Append(num);
                }
                predictedNumbers.Add(_strBld.ToString());
            }
            _saveCounter++;
            return predictedNumbers;
        }


        private string GetNumber(Matrix H, int width, byte[] luminanceArray, List<float[]> corners, int numSamplesRows, int numSamplesCols, string name)
        {
            var extractedArea = _analyser.ExtractFullArea(
                                    luminanceArray,
                                    width,
                                    H,
                                    corners,
                                    numSamplesRows,
                                    numSamplesCols);
            // The extracted samples are row-major: row i starts at i * numSamplesCols.
            Image<Gray, float> frontImage = new Image<Gray, float>(numSamplesCols, numSamplesRows);

            for (int i = 0; i < numSamplesRows; i++)
            {
                int rowPos = i * numSamplesCols;
                for (int j = 0; j < numSamplesCols; j++)
                {
                    frontImage.Data[i, j, 0] = extractedArea[rowPos + j];
                }
            }


            if (_saveDebugImages)
            {
                var debugPath = global::Android.OS.Environment.ExternalStorageDirectory + "/JalmeTix.Imaging.Android.Test" +
                                "/DigitRecognition.DebugOutput";

                if (!Directory.Exists(debugPath))
                {
                    Directory.CreateDirectory(debugPath);
                }

                frontImage.Save(debugPath + "/" + name + ".png");
            }

            // Each area is resized to the training size before featurising; this path uses linear
            // interpolation, while the bitmap overload uses cubic.
            frontImage = frontImage.Resize(_size.Width, _size.Height, Inter.Linear);
            var feature = Featurize(frontImage);
            var values = _classifier.PredictProbability(feature);

            string prediction = null;
            // A result is given only if some class probability is strictly above _minProb;
            // otherwise the area yields "-".
            if (Array.Exists(values, element => element > _minProb))
            {
                //Find max probability
                var bestClassIdx = _classifier.GetMaxIdx(values);
                prediction = _classifier.Classes[bestClassIdx];
                // The "empty" class is turned into a space, so that position stays one character
                // wide in the joined string.
                if (prediction == "empty")
                {
                    prediction = " ";
                }

            }
            else
            {
                Console.WriteLine("Can't predict number, max probability is lower than threshold");
                prediction = "-";
            }

            return prediction;
        }

        /// <summary>
        /// Performs numbers prediction by forest classification based on HOG on a given bitmap directly if
        /// the image is known to be already warped and nicely centered on the region to recognise.
        /// </summary>
        /// <param name="inputImage">The image containing THE number nicely centered to be recognised</param>
        /// <returns>The recognized number, if probability is below _minProb then "-" is returned indicating no recognition done</returns>
        public string RunDigitRecognition(global::Android.Graphics.Bitmap inputImage)
        {
            var frontImage = new Image<Gray, float>(inputImage);

            frontImage = frontImage.Resize(_size.Width, _size.Height, Inter.Cubic);
            var feature = Featurize(frontImage);
            var values = _classifier.PredictProbability(feature);
            string prediction = null;
            if (Array.Exists(values, element => element > _minProb))
            {
                //Find max probability
                var bestClassIdx = _classifier.GetMaxIdx(values);
                prediction = _classifier.Classes[bestClassIdx];
                if (prediction == "empty")
                {
                    prediction = " ";
                }

            }
            else
            {
                Console.WriteLine("Can't predict number, max probability is lower than threshold");
                prediction = "-";
            }

            // Only this overload records ClassPredicted and ClassProbability; the region path
            // leaves them unchanged.
            ClassPredicted = prediction;
            ClassProbability = values;
            return prediction;
        }


        private float[] Featurize(Image<Gray, float> image)
        {
            int numCols = image.Size.Width;
            int numRows = image.Size.Height;
            float[,,] imageData = image.Data;
            float[] hy = new float[numRows * numCols];
            float[] hx = new float[numRows * numCols];
            // The central differences below apply the filter [-1, 0, 1] inline.
            for (int i = 0; i < numRows; i++)
            {
                for (int j = 0; j < numCols; j++)
                {
                    // Border rows and columns keep a zero gradient, because a central difference
                    // needs both neighbours.
                    if (i > 0 && i < numRows - 1)
                    {
                        hy[i * numCols + j] = imageData[i + 1, j, 0] - imageData[i - 1, j, 0];
                    }
                    if (j > 0 && j < numCols - 1)
                    {
                        hx[i * numCols + j] = imageData[i, j + 1, 0] - imageData[i, j - 1, 0];
                    }
                }
            }
            int binHeight = _cellSize.Height;
            int binWidth = _cellSize.Width;
            // Integer division drops any partial cell; with a 20-pixel width and 8-pixel cells,
            // the 4 columns left over are not counted in any cell histogram.
            int binsRows = numRows / binHeight;
            int binsCols = numCols / binWidth;
            int cellsRows = _cellsBlock.Height;
            int cellsCols = _cellsBlock.Width;

            float[] magnitude = new float[numRows * numCols];
            float[] orientation = new float[numRows * numCols];
            for (int i = 0; i < numRows; i++)
            {
                int rowPos = i * numCols;
                for (int j = 0; j < numCols; j++)
                {
                    magnitude[rowPos + j] = (float)Math.Sqrt((hx[rowPos + j] * hx[rowPos + j] + hy[rowPos + j] * hy[rowPos + j]));
                    var atan = Math.Atan2(hy[rowPos + j], hx[rowPos + j]) * 180.0 / Math.PI;
                    var quotient = 180;
                    // Folds the angle into [0, 180) to give unsigned orientation; -30 degrees
                    // becomes 150.
                    orientation[rowPos + j] = (float)(atan - Math.Floor(atan / quotient) * quotient);

                }
            }
            // Split into cells, and using orientation, we set the histogram
            float[,,] cellData = new float[binsRows, binsCols, _numOrientations];
            float[] bucketOrientations = new float[_numOrientations];
            //we prepare the array of slot of angles
            var angleRange = 180.0f / _numOrientations;
            for (int i = 0; i < _numOrientations; i++)
            {
                // Bucket k starts at k * 180 / n; with n = 9 that gives 0, 20, ..., 160.
                bucketOrientations[i] = 0 + i * angleRange;
            }

            for (int i = 0; i < numRows; i++)
            {
                int rowPos = i * numCols;
                for (int j = 0; j < numCols; j++)
                {
                    float mag = magnitude[rowPos + j];
                    float orient = orientation[rowPos + j];
                    int idx_j = j / binWidth;
                    int idx_i = i / binHeight;
                    if (idx_i >= binsRows || idx_j >= binsCols)
                    {
                        continue;
                    }
                    for (int k = 0; k < _numOrientations; k++)
                    {
                        if (orient == bucketOrientations[k])
                        {
                            //use the magnitud at the pixels
                            cellData[idx_i, idx_j, k] += mag;
                            break;
                        }
                        float currentOrientation = bucketOrientations[k];
                        int currentOrientationIdx = k;
                        float laterOrientation = -1;
                        int laterOrientationIdx = -1;
                        // The last bucket wraps to 180, which stands for 0 degrees, so its upper
                        // share goes back into bucket 0.
                        if (k == _numOrientations - 1)
                        {
                            laterOrientation = 180.0f;
                            laterOrientationIdx = 0;
                        }
                        else
                        {
                            laterOrientation = bucketOrientations[k + 1];
                            laterOrientationIdx = k + 1;
                        }
                        // The magnitude is split linearly between the two neighbouring buckets;
                        // with buckets 20 and 40, an angle of 25 gives 0.75 to 20 and 0.25 to 40.
                        if (orient > currentOrientation && orient < laterOrientation)
                        {
                            float weightCurrentOrientation = (1 - (Math.Abs(orient - currentOrientation) / (laterOrientation - currentOrientation)));
                            float weightLaterOrientation = (1 - (Math.Abs(orient - laterOrientation) / (laterOrientation - currentOrientation)));
                            cellData[idx_i, idx_j, currentOrientationIdx] += mag * weightCurrentOrientation;
                            cellData[idx_i, idx_j, laterOrientationIdx] += mag * weightLaterOrientation;
                            break;
                        }
                    }
                }
            }

            //for every cell let us compose the block feature vector
            int numBlocksRows = binsRows - cellsRows + 1;
            int numBlocksCols = binsCols - cellsCols + 1;
            int vectorSize = cellsRows * cellsCols * _numOrientations;
            float[] featureVector = new float[numBlocksRows * numBlocksCols * vectorSize];
            float epsilon = 0.00001f;
            for (int j = 0; j < numBlocksCols; j++)
            {
                for (int i = 0; i < numBlocksRows; i++)
                {
                    float[] subVector = new float[vectorSize];

                    int counter = 0;
                    float sumAllCells = 0;
                    for (int ci = 0; ci < cellsRows; ci++)
                    {
                        for (int cj = 0; cj < cellsCols; cj++)
                        {
                            for (int b = 0; b < _numOrientations; b++)
                            {
                                var cellValue = cellData[i + ci, j + cj, b];
                                subVector[counter * _numOrientations + b] = cellValue;
                                sumAllCells += cellValue;
                            }
                            counter++;
                        }
                    }
                    // Each block is divided by its L1 sum, not an L2 norm; epsilon keeps an
                    // all-zero block from dividing by zero.
                    float denominator = (float)Math.Sqrt(sumAllCells * sumAllCells + epsilon);

                    // Blocks are written row-major by block position, although the loop runs over
                    // columns first.
                    int posInFeatureVector = i * numBlocksCols * vectorSize + vectorSize * j;
                    for (int ll = 0; ll < vectorSize; ll++)
                    {
                        featureVector[posInFeatureVector + ll] = subVector[ll] / denominator;
                    }
                }
            }
            return featureVector;
        }


    }
}
