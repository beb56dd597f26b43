using System;
using System.Collections.Generic;
using System.Text;

using Android.Graphics;
using Android.OS;
using JalmeTix.Imaging;
using JalmeTix.Imaging.PointModel;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.Algebra;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using System.Diagnostics;
using JalmeTix.Imaging.PointModel.Codecs;
using JalmeTix.Imaging.Colour;
using Matrix = JalmeTix.Imaging.Algebra.Matrix;

namespace JalmeTix.Imaging.Android
{
    /// <summary>
    /// Predicts one class or value per marked strip area from its colour. Classifiers are indexed
    /// by area, so the classifier list must hold at least as many entries as the model has areas.
    /// </summary>
    public class ColourClassification
    {
        private Size _size;
        private List<ForestClassifier> _classifierList;
        private float _minProb;
        private float _minProportion;
        private int _saveCounter;
        private Model _dalrebexModel;
        private int _numAreas;
        private bool _saveDebugImages;
        private bool _colourCorrection;
        private Analyser _analyser;

        private Stopwatch _stopwatch;
        private Stopwatch _stopwatchCR;

        public ColourClassification(Model dalrebexModel, List<ForestClassifier> classifierList, float minProb, bool saveDebugImages = false, bool colourCorrection = false, float minProportion = 0.8f)
        {
            _dalrebexModel = dalrebexModel;
            _classifierList = classifierList;
            _minProb = minProb;
            _numAreas = dalrebexModel.SvtInfoCollection.Count;
            // Every classifier input is built at this fixed 28x28 size. The regression input
            // vector is also sized from it, so the input length is always 3 * 28 * 28 = 2352.
            _size = new Size(28, 28);
            _colourCorrection = colourCorrection;
            _saveDebugImages = saveDebugImages;
            _minProportion = minProportion;
            _analyser = new Analyser();

            _stopwatch = new Stopwatch();
            _stopwatchCR = new Stopwatch();
        }

        /* Initialize list with value of classification probability prediction
         * for each area analysed in the colour classification.
         */
        public List<float[]> ClassProbability { get; private set; }

        // Initialize list with values of input vector in scikit-learn classifier models
        public List<float[]> ClassifierInputVector { get; private set; }

        /// <summary>
        /// Single-image overload: it always uses the first classifier, and it leaves
        /// ClassifierInputVector untouched.
        /// </summary>
        public string RunColourClassification(Bitmap bmpImage)
        {
            ClassProbability = new List<float[]>();

            // Convert image into an Rgb Emgu.CV image and resize it
            var emguImage = new Image<Rgb, byte>(bmpImage).Resize(_size.Width, _size.Height, Inter.Cubic);

            // Convert RGB image to LAB
            float[,,] labImage = ColourConversions.RGB2LAB(emguImage.Data);

            // Get the mean LAB value (this in fact can be run just for control area)
            float[] labMean = new float[2];
            int cols, rows;
            cols = rows = 0;
            rows = labImage.GetLength(0);   // rows
            cols = labImage.GetLength(1);   // columns

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    // Only the a and b channels (1 and 2) are averaged, so lightness has no effect
                    // on the prediction.
                    labMean[0] += labImage[r, c, 1];
                    labMean[1] += labImage[r, c, 2];
                }
            }
            // This averages over every pixel. With the fixed 28x28 resize, the divisor is 784.
            labMean[0] /= (float)(rows * cols);
            labMean[1] /= (float)(rows * cols);

            // Colour classification (classifier probabilities of (a,b))
            float[] classProb = _classifierList[0].PredictProbability(labMean);
            ClassProbability.Add(classProb);

            string prediction = null;
            // The comparison is strict, so a class whose probability equals _minProb does not
            // count. When no class passes, "-" is returned in place of a class name.
            bool anyCorrect = Array.Exists(classProb, element => element > _minProb);
            if (anyCorrect)
            {
                int max_idx = _classifierList[0].GetMaxIdx(classProb);
                prediction = _classifierList[0].Classes[max_idx];
            }
            else
            {
                Console.WriteLine("Can't predict number, max probability is lower than threshold");
                prediction = "-";
            }
            return prediction;
        }

		/// <summary>
		/// Returns one prediction per area, in area order. ClassProbability only gets entries for
		/// non-regressor areas, so its indices need not line up with area indices.
		/// </summary>
		public List<string> RunColourClassification(EvrimexImage evrimexImage, Matrix homography)
		{
            int width = evrimexImage.Width;
            // Loop the areas and take image correspoding to the area 
            List<string> predictions = new List<string>();

            // Initialize list with value of classification probability prediction
            // for each area analysed in the colour classification.
            ClassProbability = new List<float[]>();

            // Initialize list with values of input vector in scikit-learn classifier models
            ClassifierInputVector = new List<float[]>();

            // The colour data comes from the Bitmap. Without it there is nothing to sample, so
            // this fails early.
            if (evrimexImage.Bitmap == null)
                throw new InvalidOperationException("Can't run colour classification on EvrimexImage without its colour Bitmap initialized");

            // Convert image into an Rgb Emgu.CV image
            Image<Emgu.CV.Structure.Rgb, byte> emguImage = new Image<Emgu.CV.Structure.Rgb, byte>(evrimexImage.Bitmap);

            // Colour correction
            if (_colourCorrection)
            {
                _stopwatch.Start();
                emguImage = RunColourCorrection(emguImage, homography);
                _stopwatch.Stop();
                Console.WriteLine("[Colour Correction Total Time = " + _stopwatch.Elapsed.TotalMilliseconds + "]");
                _stopwatch.Reset();
            }

            for (int indexArea = 0; indexArea < _numAreas; indexArea++)
            {
                // Suppose corner order (tl, tr, br, bl)
                List<float[]> corners = _dalrebexModel.SvtInfoCollection[indexArea].StripCorners;

                int numSamplesRows = _dalrebexModel.SvtInfoCollection[indexArea].SamplesRows;
                int numSamplesCols = _dalrebexModel.SvtInfoCollection[indexArea].SamplesCols;

                // Perform colour classification for each SVT strip associated neighborhood
                string prediction = GetColour(homography, width, emguImage.Data, corners, numSamplesRows, numSamplesCols, indexArea);
                predictions.Add(prediction);
            }

            // This counter only makes the debug image file names unique between calls.
            _saveCounter++;
            return predictions;
        }

        /// <summary>
        /// Apply colour correction
        /// </summary>
        private Image<Rgb, byte> RunColourCorrection(Emgu.CV.Image<Rgb, byte> input, Matrix homography)
        {
            _stopwatchCR.Start();
            throw new NotImplementedException("No Colour Correction Algorithm is available");
        }

        /// <summary>
        /// Samples the area through the homography and predicts with that area's classifier.
        /// Regressors use the raw RGB samples; classifiers use the mean a,b of a 28x28 resize.
        /// </summary>
        private string GetColour(Matrix homography, int width, byte[,,] rgbArray, List<float[]> corners, int numSamplesRows, int numSamplesCols, int indexArea)
        {
            string prediction = null;

            // geometric transformation and pixel sampling
            float[,,] sampledArea;
                
            sampledArea = _analyser.ExtractFullArea(rgbArray, homography, corners, numSamplesRows, numSamplesCols);

            Image<Emgu.CV.Structure.Rgb, byte> strippedImage = new Image<Emgu.CV.Structure.Rgb, byte>(numSamplesCols, numSamplesRows);
            byte[,,] strippedImageData = strippedImage.Data;
            int numChannels = strippedImage.NumberOfChannels;
            for (int r = 0; r < numSamplesRows; r++)
            {
                for (int c = 0; c < (numSamplesCols); c++)
                {
                    for (int chan = 0; chan < numChannels; chan++)
                    {
                        // The cast to byte truncates the sampled values. This assumes they already
                        // lie within 0 to 255.
                        strippedImageData[r, c, chan] = (byte)sampledArea[r, c, chan];
                    }
                }
            }
            if (_saveDebugImages)
            {
                Image<Bgr, byte> bgrImage = strippedImage.Convert<Emgu.CV.Structure.Bgr, byte>();
                // The file name carries both the call counter and the area index, so files from
                // separate calls and areas do not overwrite each other.
                bgrImage.Save(global::Android.OS.Environment.ExternalStorageDirectory + "/DALREBEXDemo/svt_test" + _saveCounter + "_" + indexArea + ".png");
            }

            if (_classifierList[indexArea].IsRegressor)
            {
                // Get input vector save it in list
                int dim1 = strippedImage.Data.GetLength(0);
                int dim2 = strippedImage.Data.GetLength(1);
                // The vector length is fixed by _size, not by the sampled area. This loop only
                // fills it when numSamplesRows * numSamplesCols * 3 is at most 2352. Any smaller
                // area leaves zeros at the end; samples of a larger area past its end are dropped.
                float[] inputVector = new float[3 * _size.Width * _size.Height];
                int counter = 0;
                for (int r = 0; r < dim1; r++)
                {
                    for (int c = 0; c < dim2; c++)
                    {
                        for (int chan = 0; chan < numChannels; chan++)
                        {
                            // The vector is filled row by row, with the channels of each pixel
                            // interleaved (r0c0 R,G,B, then r0c1 ...).
                            if (counter + chan < inputVector.Length)
                                inputVector[counter + chan] = strippedImage.Data[r, c, chan];
                        }
                        counter += numChannels;
                    }
                }
                ClassifierInputVector.Add(inputVector);

                // The regression models require RGB
                float[] classRegValues = _classifierList[indexArea].PredictRegression(inputVector, numChannels);
                // The median of the regression outputs is the reported value.
                float classRegMedian = _analyser.GetMedian(classRegValues);
                prediction = classRegMedian.ToString();
            }
            else
            {
                // Resize the image
                strippedImage = strippedImage.Resize(_size.Width, _size.Height, Inter.Cubic);

                // Convert RGB image to LAB
                float[,,] labImage = ColourConversions.RGB2LAB(strippedImage.Data);

                // Get the mean LAB value (this in fact can be run just for control area)
                float[] labMean = new float[2];
                int labCols, labRows;
                labCols = labRows = 0;
                labRows = labImage.GetLength(0);   // rows
                labCols = labImage.GetLength(1);   // columns

                for (int r = 0; r < labRows; r++)
                {
                    for (int c = 0; c < labCols; c++)
                    {
                        labMean[0] += labImage[r, c, 1];
                        labMean[1] += labImage[r, c, 2];
                    }
                }
                labMean[0] /= (float)(labRows * labCols);
                labMean[1] /= (float)(labRows * labCols);

                // Run probabilistic classifier
                // Get input vector save it in list
                ClassifierInputVector.Add(labMean);

                // Colour classification (classifier probabilities of (a,b))
                float[] classProb = _classifierList[indexArea].PredictProbability(labMean);
                ClassProbability.Add(classProb);

                bool anyCorrect = Array.Exists(classProb, element => element > _minProb);

                if (anyCorrect)
                {
                    int max_idx = _classifierList[indexArea].GetMaxIdx(classProb);
                    prediction = _classifierList[indexArea].Classes[max_idx];
                }
                else
                {
                    Console.WriteLine("Can't predict colour, maximum probability is lower than minimum probability threshold");
                    prediction = "-";
                }
            }
            return prediction;
        }
    }
}
