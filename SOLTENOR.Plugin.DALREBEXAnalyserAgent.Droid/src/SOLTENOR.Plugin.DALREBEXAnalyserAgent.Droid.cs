/*
 * Turns a stream of detected camera frames into lateral-flow strip results.
 * SetAnalysisAgentCancellationToken must run first: it creates the cancellation source, the
 * per-strip counters and FaultyStrips that GetAnalysis reads. Each GetAnalysis call awaits one
 * detected frame, and the first call with a homography sets up per-scan buffers and starts one
 * background loop. In collection mode the loop encodes queued frames into CollectionData.
 * Otherwise each strip's profile is extracted, checked and queued for MFA or polynomial analysis,
 * which fills shared counters, profile lists and score arrays until a later call can assemble the
 * result.
 */
using Android.Graphics;
using SOLTENOR.Plugin.DALREBEXAnalyser;
using SOLTENOR.Plugin.GartaRen;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Newtonsoft.Json;
using JalmeTix.Imaging;
using JalmeTix.Imaging.Analysis;
using JalmeTix.Imaging.Android;
using JalmeTix.Imaging.Geometry;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.PointModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Matrix = JalmeTix.Imaging.Algebra.Matrix;

namespace SOLTENOR.Plugin.DALREBEXAnalyserAgent.Droid
{
    /// <summary>
    /// Acts as the plugin's lateral-flow analysis agent. One instance holds the state of a single
    /// scan at a time, and Finished or Abort reset that state for the next scan.
    /// </summary>
    public class DALREBEXAnalysisAgent : SOLTENORPluginClass, ILateralFlowAnalysisAgent
    {
        /// <summary>
        /// Resolved once in the constructor. It supplies every frame and is told when the scan
        /// finishes or aborts.
        /// </summary>
        private readonly IDetector<EvrimexImage> _detector;
        private IResultHandler _resHandler;
        private IImageCapture<EvrimexImage> _imageCapture;
        private bool _started;
        /// <summary>
        /// For each strip, the number of frames whose analysis has completed. The background loop
        /// ends once every entry reaches _framesToAnalyse. In MFA mode an entry grows only on a
        /// successful fit.
        /// </summary>
        private int[] _counter;
        /// <summary>
        /// For each polynomial strip, the number of jobs queued so far. It becomes each job's
        /// Iteration, which is the column in the score arrays, and it stops queuing at
        /// _framesToAnalyse.
        /// </summary>
        private int[] _enqueuedFrames;
        /// <summary>
        /// Read from a resource in the constructor, then replaced by TestType.FramesToCapture on
        /// the first GetAnalysis call of a scan.
        /// </summary>
        private int _framesToAnalyse;
        /// <summary>
        /// Written by the background loop and read by GetAnalysis, which builds the final result
        /// once this is true.
        /// </summary>
        private bool _allFramesAnalyzed;
        private int _numStrips;
        private Analyser _analyser;
        private ModelFitterAnalyser _mfa;
        private double _mfaMaxMSE;
        private EAnalysisType _analysisType;
        private EModeExtraction _extractionMode;
        private int _baselineOrder;
        private bool _alignmentEnabled;
        private bool _controlLineCorrection;
        private EAnalysisFrequency _analysisFrequency;
        private float[] _gaussK;
        /// <summary>
        /// Starting parameters for each model fit. DoMFAAnalysis overwrites them after every
        /// successful fit, so each fit starts from the previous one. Finished and Abort restore the
        /// initial values.
        /// </summary>
        private double[] _parametersProfileModel;
        private ConcurrentQueue<LateralFlowAnalysisAction> _queueAnalysis;
        private Stopwatch _stopwatch;
        private bool _controlExposure;
        private bool _controlBaseline;
        private double _baselineFitThreshold;
        /// <summary>
        /// One list of accepted profiles per strip, appended in the order the jobs complete. The
        /// first entry is the alignment reference, and the whole list feeds the final analysis.
        /// </summary>
        private List<List<float[]>> _listStripProfiles;
        private List<float[,]> _listTScore;
        private List<float[,]> _listTCRatio;
        private CancellationTokenSource _cts;
        private bool _collectionMode;
        /// <summary>
        /// Number of frames queued for collection, which also serves as the next frame's number.
        /// </summary>
        private int _collectionCounter;
        /// <summary>
        /// Number of queued frames already encoded by DoCollectData. The collection loop stops when
        /// this reaches _framesToAnalyse - 1.
        /// </summary>
        private int _savingCounter;
        private bool _collectionDone;
        /// <summary>
        /// Ensures the collection result is returned only once per scan.
        /// </summary>
        private bool _savingDone;
        private List<CollectionData> _collectionData;
        private ConcurrentQueue<CollectionDataAction> _queueCollection;
        private ILoggerService _logger;

        public JalmeTix.Imaging.PointModel.EResultDALREBEX ResultDALREBEX { get; set; }

        public FaultyStrip[] FaultyStrips { get; set; }

        /// <summary>
        /// Resolves the logger on first use and caches it.
        /// </summary>
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());

        public DALREBEXAnalysisAgent()
        {
            _detector = Soltenor.ResolveFirst<IDetector<EvrimexImage>>();
            Logger.Log(LogLevel.DEBUG, "DALREBEXAnalysisAgent: DALREBEXDetector Resolved");

            _imageCapture = Soltenor.ResolveFirst<IImageCapture<EvrimexImage>>();
            Logger.Log(LogLevel.DEBUG, "DALREBEXAnalysisAgent: Image Capture Resolved");

            // The frame target read here is a default. GetAnalysis replaces it with the test
            // type's value before any buffers are sized.
            _framesToAnalyse = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("DALREBEXNumberFramesCaptured");
            _analyser = new Analyser();
            _listStripProfiles = new List<List<float[]>>();
            _listTScore = new List<float[,]>();
            _listTCRatio = new List<float[,]>();
            // Builds the smoothing kernel from the analyser with arguments 11 and 2. Only the MFA
            // path uses it.
            _gaussK = _analyser.GenerateGaussian(11, 2);
            _parametersProfileModel = new double[] { 1, 0, 0, 0, 0.5 };
            _stopwatch = new Stopwatch();
            _controlBaseline = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ControlBaseline");
            _baselineFitThreshold = Soltenor.ResolveFirst<IResourceProxy>().GetResource<double>("ControlBaselineThreshold");
            _controlExposure = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("ControlExposure");

            // The resource string is split on '.' and the second segment is parsed as the enum
            // name. For example, "EAnalysisType.Polynomial" yields Polynomial. A value with no dot
            // makes the index throw, and a name not in the enum makes Enum.Parse throw.
            string analysisType = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("DALREBEXAnalysisType").Split('.')[1];
            _analysisType = (EAnalysisType)Enum.Parse(typeof(EAnalysisType), analysisType);

            // Parsed the same way as the analysis type. Single makes the final T-line scores come
            // from one combined analysis; any other value averages the per-frame scores.
            string analysisFreq = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("AnalysisFrequency").Split('.')[1];
            _analysisFrequency = (EAnalysisFrequency)Enum.Parse(typeof(EAnalysisFrequency), analysisFreq);

            _mfaMaxMSE = 3;
            // Fixes the mode for the agent's lifetime. It selects which queue, background loop and
            // GetAnalysis branch are used.
            _collectionMode = Soltenor.ResolveFirst<IResourceProxy>().GetResource<bool>("CollectionMode");
            _collectionData = new List<CollectionData>();
        }

        /// <summary>
        /// Returns true only when every strip's count is at least _framesToAnalyse. For example,
        /// counts {10, 9} with a target of 10 give false. An empty array is logged and gives false,
        /// so the loop then ends only through cancellation.
        /// </summary>
        private bool EvaluateCounterArray(int[] array)
        {
            int len = array.Length;
            if (len == 0)
            {
                Soltenor.Resolve<ILoggerService>().Print("Analysis Counter array is zero length!");
                return false;
            }
            for (int i = 0; i < len; i++)
            {
                if (array[i] < _framesToAnalyse)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Polls the queue without waiting and runs at most one action per pass on this task, so
        /// analyses run one at a time in queue order. After each pass the counters are rechecked
        /// and the outcome is stored in _allFramesAnalyzed. A cancellation request returns before
        /// completion is marked.
        /// </summary>
        private void EnsureAnalysisDequeingThread()
        {
            Task.Run(() =>
            {
                do
                {
                    if (_cts.IsCancellationRequested)
                    {
                        return;
                    }

                    LateralFlowAnalysisAction action;
                    _queueAnalysis.TryDequeue(out action);
                    if (action != null)
                    {
                        action.Action(action.Iteration, action.IdxStrip, action.Profile);
                    }

                } while (!(_allFramesAnalyzed = EvaluateCounterArray(_counter)));
                // Reached only when the loop condition held, so the flag is already true here.
                _allFramesAnalyzed = true;
            }, _cts.Token);
        }

        /// <summary>
        /// Runs queued collection actions one at a time. It stops once _savingCounter equals the
        /// number of frames collection queues, then sets _allFramesAnalyzed so the next GetAnalysis
        /// call returns the collected data.
        /// </summary>
        private void EnsureCollectionDequeingThread()
        {
            Task.Run(() =>
            {
                do
                {
                    if (_cts.IsCancellationRequested)
                    {
                        return;
                    }

                    CollectionDataAction action;
                    _queueCollection.TryDequeue(out action);
                    if (action != null)
                    {
                        action.Action(action.Number, action.Image, action.Homography);
                    }

                } while (_savingCounter != _framesToAnalyse - 1);
                _allFramesAnalyzed = true;
            }, _cts.Token);
        }

        /// <summary>
        /// Creates only the queue for the current mode, sizes the per-strip buffers and reads the
        /// test type's settings. It expects _counter and _numStrips to have been set by
        /// SetAnalysisAgentCancellationToken.
        /// </summary>
        private void SetupAnalysis()
        {
            if (_collectionMode)
            {
                _queueCollection = new ConcurrentQueue<CollectionDataAction>();
            }
            else
            {
                _queueAnalysis = new ConcurrentQueue<LateralFlowAnalysisAction>();
            }

            for (int i = 0; i < _numStrips; i++)
            {
                int nTlines = _resHandler.PointModel.StripInfoCollection[i].TestProfileRegion.Count;
                // Each score array holds one row per test line and one column per frame.
                // DoPolynomialAnalysis writes column Iteration, so Iteration must stay below
                // _framesToAnalyse.
                _listTScore.Add(new float[nTlines, _framesToAnalyse]);
                _listTCRatio.Add(new float[nTlines, _framesToAnalyse]);
                _listStripProfiles.Add(new List<float[]>());
            }

            _enqueuedFrames = new int[_numStrips];
            for (int i = 0; i < _numStrips; i++)
            {
                // _counter is created elsewhere, so it is zeroed here for the new scan.
                _counter[i] = 0;
            }
            _collectionCounter = 0;
            _savingCounter = 0;
            _collectionDone = false;
            _savingDone = false;

            // The name is parsed as an EModeExtraction. A null name falls back to Standard, and an
            // unknown name makes Enum.Parse throw.
            String extractionMode = _resHandler.TestType.ProfileExtractionMode;
            if (extractionMode != null)
            {
                _extractionMode = (EModeExtraction)Enum.Parse(typeof(EModeExtraction), extractionMode);
            }
            else
            {
                _extractionMode = EModeExtraction.Standard;
            }
            
            // An order of zero or less becomes 2; for example 3 stays 3. The same order is used
            // for baseline checks and analysis.
            int polyOrder = _resHandler.TestType.PolynomialBaselineOrder;
            if (polyOrder <= 0)
            {
                _baselineOrder = 2;
            }
            else
            {
                _baselineOrder = polyOrder;
            }

            _alignmentEnabled = _resHandler.TestType.ProfileAlignment;
            _controlLineCorrection = _resHandler.TestType.ControlLineCorrection;
        }

        /// <summary>
        /// Must be called before each scan. Finished and Abort cancel the previous source, so this
        /// supplies a fresh one and sizes FaultyStrips and _counter from the point model's strip
        /// count.
        /// </summary>
        public void SetAnalysisAgentCancellationToken(IResultHandler resHandler)
        {
            _cts = new CancellationTokenSource();
            _numStrips = resHandler.PointModel.StripInfoCollection.Count;
            FaultyStrips = new FaultyStrip[_numStrips];
            _counter = new int[_numStrips];
        }

        /// <summary>
        /// Handles one frame per call. Until all frames are analysed, the result has IsAnalysisOk
        /// false. Frames without a homography return that result without being queued.
        /// </summary>
        public async Task<ApplicationResultModel> GetAnalysis(IResultHandler resHandler)
        {
            Logger.Print("AnalysisAgent Detection Requested");
            // Passes this agent to the detector and waits for the next detected frame.
            DetectedImageData<EvrimexImage> data = await _detector.GetDetectedImage(resHandler, this);

            Logger.Print("AnalysisAgent Detection Received");
            ApplicationResultModel result = new ApplicationResultModel();
            result.IsAnalysisOk = false;

            Matrix homography = (Matrix)data.Homography;

            if (!_started)
            {
                // Kept for every later call and background job. On later calls, the resHandler
                // argument is used only for detection.
                _resHandler = resHandler;
                _framesToAnalyse = _resHandler.TestType.FramesToCapture.Value;

                // Setup runs on the first call whose detection has a homography; a frame without
                // one has nothing to analyse. A cancelled token also blocks setup until
                // SetAnalysisAgentCancellationToken supplies a fresh source.
                if (_cts.IsCancellationRequested || homography == null)
                {
                    return result;
                }
                _started = true;

                SetupAnalysis();
                if (_collectionMode)
                {
                    EnsureCollectionDequeingThread();
                }
                else
                {
                    EnsureAnalysisDequeingThread();
                }
            }

            //This flag tells app the results process has finished.  UI gets notified elsewhere.
            if (_collectionMode && _allFramesAnalyzed && !_savingDone)
            {
                // Runs before the current frame is considered, on the first call after the loop
                // finishes. The result gets a copy of the list, and the JSON is serialised from
                // the field itself.
                _savingDone = true;
                _resHandler.PermitReadResult = false;
                result.IsCollectionDone = true;
                result.Timestamp = DateTime.Now;
                result.CollectionData = new List<CollectionData>(_collectionData);
                string json = JsonConvert.SerializeObject(_collectionData);
                result.CollectionDataJson = json;
            }

            if (homography != null)
            {
                if (_collectionMode)
                {
                    // In collection mode every frame with a homography reports Passed.
                    ResultDALREBEX = EResultDALREBEX.Passed;
                    if (!_collectionDone)
                    {
                        // Carries the frame number, image and homography to DoCollectData on the
                        // background loop.
                        CollectionDataAction action = new CollectionDataAction
                        {
                            Number = _collectionCounter,
                            Image = data.Image,
                            Homography = homography,
                            Action = (num, img, h) => DoCollectData(num, img, h)
                        };
                        _queueCollection.Enqueue(action);
                        _collectionCounter++;
                        ((ImageCaptureViewModel)_imageCapture.GetViewModel()).AnalyserProgress = (_collectionCounter + 1.0) / _framesToAnalyse;
                        // Collection stops at _framesToAnalyse - 1 frames. For example, with 10
                        // frames configured, frames 0 to 8 are queued and the save-start message
                        // is published after the ninth.
                        if (_collectionCounter == _framesToAnalyse - 1)
                        {
                            _collectionDone = true;
                            Soltenor.Resolve<INDXMessenger>().Publish(new SOLTENORCollectionSaveStartMessage(this));
                        }
                    }
                }
                else
                {
                    // The MFA path extracts and smooths a profile for every strip in each frame. A
                    // job is queued while the strip's completed count is below target. Because
                    // that count grows only after a successful fit, several queued jobs can share
                    // an Iteration value.
                    if (_analysisType == EAnalysisType.MFA)
                    {
                        int width = data.Image.Width;
                        int height = data.Image.Height;
                        float[] prof = null;
                        for (int i = 0; i < _numStrips; i++)
                        {
                            int nRows = _resHandler.PointModel.StripInfoCollection[i].SamplesRows;
                            int nCols = _resHandler.PointModel.StripInfoCollection[i].SamplesCols;
                            // Zero sample sizes fall back to the test type's per-strip extraction
                            // info, where entry 0 is rows and entry 1 is columns. If that info is
                            // null, both sizes stay zero and extraction still runs.
                            if (nRows == 0 || nCols == 0)
                            {
                                if (_resHandler.TestType.ProfileExtractionInfo == null)
                                {
                                    Logger.Print("DALREBEX Analyser Agent : ERROR: Profile extraction info missing.  Scan will fail. Relevant ECN SOLTENOR339-938");
                                    Logger.Log(LogLevel.DEBUG, "DALREBEX Analyser Agent : ERROR: Profile extraction info missing.  Scan will fail. Relevant ECN SOLTENOR339-938");
                                }
                                else
                                {
                                    Logger.Print("DALREBEX Analyser Agent : ERROR: SamplesRows and SamplesCols missing from model file. Relevant ECN SOLTENOR339-938");
                                    Logger.Log(LogLevel.DEBUG, "DALREBEX Analyser Agent : ERROR: SamplesRows and SamplesCols missing from model file. Relevant ECN SOLTENOR339-938");
                                    nRows = _resHandler.TestType.ProfileExtractionInfo[i][0];
                                    nCols = _resHandler.TestType.ProfileExtractionInfo[i][1];
                                }
                            }
                            float[] profRaw = _analyser.ExtractProfile(data.Image.LuminanceArray, width, homography, _resHandler.PointModel.StripInfoCollection[i].StripCorners, nRows, nCols, _extractionMode);
                            // The smoothed profile, not the raw one, is queued and later averaged.
                            prof = _analyser.SmoothProfile(profRaw, _gaussK);
                            if (_counter[i] < _framesToAnalyse)
                            {
                                LateralFlowAnalysisAction action = new LateralFlowAnalysisAction
                                {
                                    IdxStrip = i,
                                    Profile = prof,
                                    Iteration = _counter[i],
                                    Action = (num, idx, pro) => DoMFAAnalysis(num, idx, pro)
                                };
                                _queueAnalysis.Enqueue(action);
                            }
                        }
                        ((ImageCaptureViewModel)_imageCapture.GetViewModel()).AnalyserProgress = (double)_counter.Sum() / _numStrips / _framesToAnalyse;

                        //This flag tells app the results process has finished.  UI gets notified elsewhere.
                        if (_allFramesAnalyzed)
                        {
                            // Builds the MFA result from the mean of each strip's accepted
                            // profiles. TScore and TCRatio both take fitted parameter 4, and
                            // CScore is set to 10.
                            _resHandler.PermitReadResult = false;
                            result.ReaderAnalysisType = _analysisType.ToString();
                            result.ReaderType = EReaderTypes.Android.ToString();
                            result.IsAnalysisOk = true;
                            result.TestStrips = new List<LateralFlowTestStrip>();
                            for (int i = 0; i < _numStrips; i++)
                            {
                                float[] prof2 = _analyser.GetMeanProfile(_listStripProfiles[i]);
                                // Reuses the fitter created by the last DoMFAAnalysis job and
                                // starts from the parameters left by the last successful fit.
                                _mfa.FitModel(prof2, this._parametersProfileModel);

                                LateralFlowTestStrip stripResult = new LateralFlowTestStrip();
                                stripResult.TLines = new List<LateralFlowTLine>();

                                LateralFlowTLine tlineResult = new LateralFlowTLine();
                                tlineResult.TScore = _mfa.ProfileParameters[4];
                                tlineResult.TCRatio = _mfa.ProfileParameters[4];
                                stripResult.TLines.Add(tlineResult);

                                LateralFlowCLine clineResult = new LateralFlowCLine();
                                clineResult.CScore = 10;
                                stripResult.CLine = clineResult;

                                stripResult.Profile = prof2;
                                // The fitted profile is converted from double to float for the
                                // Baseline field.
                                double[] baseline = _mfa.FittedProfile;
                                float[] baseline_f = new float[baseline.Length];
                                for (int j = 0; j < baseline.Length; j++)
                                {
                                    baseline_f[j] = (float)baseline[j];
                                }
                                stripResult.Baseline = baseline_f;
                                stripResult.StripImageBase64 = GetStripImageBase64(data.Image, i, homography);
                                result.TestStrips.Add(stripResult);
                            }
                        }
                    }

                    // For each strip in this frame, the polynomial path extracts a profile,
                    // applies optional correction and alignment, and then runs the exposure and
                    // baseline checks. A failed check marks the strip Faulty and drops this frame
                    // for that strip only.
                    if (_analysisType == EAnalysisType.Polynomial)
                    {
                        int width = data.Image.Width;
                        int height = data.Image.Height;
                        for (int i = 0; i < _numStrips; i++)
                        {
                            // The skip test uses completed analyses, while queuing below is capped
                            // by _enqueuedFrames. A strip can therefore pass the checks here after
                            // all its jobs are queued but before they finish.
                            if (_counter[i] >= _framesToAnalyse)
                            {
                                FaultyStrips[i] = FaultyStrip.Unknown;
                                continue;
                            }

                            int nRows = _resHandler.PointModel.StripInfoCollection[i].SamplesRows;
                            int nCols = _resHandler.PointModel.StripInfoCollection[i].SamplesCols;
                            if (nRows == 0 || nCols == 0)
                            {
                                if (_resHandler.TestType.ProfileExtractionInfo == null)
                                {
                                    Logger.Print("DALREBEX Analyser Agent : ERROR: Profile extraction info missing.  Scan will fail. Relevant ECN SOLTENOR339-938");
                                    Logger.Log(LogLevel.DEBUG, "DALREBEX Analyser Agent : ERROR: Profile extraction info missing.  Scan will fail. Relevant ECN SOLTENOR339-938");
                                }
                                else
                                {
                                    Logger.Print("DALREBEX Analyser Agent : ERROR: SamplesRows and SamplesCols missing from model file. Relevant ECN SOLTENOR339-938");
                                    Logger.Log(LogLevel.DEBUG, "DALREBEX Analyser Agent : ERROR: SamplesRows and SamplesCols missing from model file. Relevant ECN SOLTENOR339-938");
                                    nRows = _resHandler.TestType.ProfileExtractionInfo[i][0];
                                    nCols = _resHandler.TestType.ProfileExtractionInfo[i][1];
                                }
                            }
                            float[] prof = _analyser.ExtractProfile(data.Image.LuminanceArray, width, homography, _resHandler.PointModel.StripInfoCollection[i].StripCorners, nRows, nCols, _extractionMode);
                            if (_controlLineCorrection && _resHandler.PointModel.StripInfoCollection[i].ControlCorrectionParams.ValidSetup)
                            {
                                // Only runs when the strip's control-correction setup is valid.
                                // The fitted profile replaces the extracted one.
                                prof = _analyser.ControlLineProfileCorrection(prof, _resHandler.PointModel, i).FittedProfile;
                            }
                            if (_alignmentEnabled && _listStripProfiles[i].Count > 0)
                            {
                                // Aligns to the first profile DoPolynomialAnalysis stored for the
                                // strip. Frames processed before that first job completes are not
                                // aligned.
                                prof = _analyser.AlignProfile(prof, _listStripProfiles[i][0]);
                            }

                            if (_controlExposure)
                            {
                                bool exposureOk = false;
                                // Bounds come from the test type only when exactly two are given;
                                // otherwise 100 and 250 are used.
                                if (_resHandler.TestType.ProfileControlLevels != null && _resHandler.TestType.ProfileControlLevels.Length == 2)
                                {
                                    int lowerBound = _resHandler.TestType.ProfileControlLevels[0];
                                    int upperBound = _resHandler.TestType.ProfileControlLevels[1];
                                    exposureOk = _analyser.CheckProfileLevels(prof, _resHandler.PointModel.StripInfoCollection[i].BaselineProfileRegion, lowerBound, upperBound);
                                }
                                else
                                {
                                    exposureOk = _analyser.CheckProfileLevels(prof, _resHandler.PointModel.StripInfoCollection[i].BaselineProfileRegion, 100, 250);
                                }

                                if (!exposureOk)
                                {
                                    ResultDALREBEX = EResultDALREBEX.Failed;
                                    FaultyStrips[i] = FaultyStrip.Faulty;
                                    continue;
                                }
                            }
                            if (_controlBaseline)
                            {
                                // Fits a baseline of order _baselineOrder over the strip's
                                // baseline region. A fit MSE above the configured threshold
                                // rejects the frame.
                                var baseline = _analyser.GetBaseline(prof, _resHandler.PointModel.StripInfoCollection[i].BaselineProfileRegion, _baselineOrder);
                                if (baseline.MSE > _baselineFitThreshold)
                                {
                                    ResultDALREBEX = EResultDALREBEX.Failed;
                                    FaultyStrips[i] = FaultyStrip.Faulty;
                                    continue;
                                }
                            }

                            // The post-increment hands out iterations 0, 1, 2 and so on. With a
                            // target of 10, columns 0 to 9 are filled and any further frames are
                            // not queued.
                            if (_enqueuedFrames[i] < _framesToAnalyse)
                            {
                                LateralFlowAnalysisAction action = new LateralFlowAnalysisAction
                                {
                                    IdxStrip = i,
                                    Profile = prof,
                                    Iteration = _enqueuedFrames[i]++,
                                    Action = (num, idx, pro) => DoPolynomialAnalysis(num, idx, pro)
                                };
                                _queueAnalysis.Enqueue(action);
                            }
                            // ResultDALREBEX reflects only the last strip processed in this frame. A
                            // later passing strip overwrites an earlier Failed.
                            ResultDALREBEX = EResultDALREBEX.Passed;
                            FaultyStrips[i] = FaultyStrip.None;
                        }
                        ((ImageCaptureViewModel)_imageCapture.GetViewModel()).AnalyserProgress = (double)_counter.Sum() / _numStrips / _framesToAnalyse;

                        //This flag tells app the results process has finished.  UI gets notified elsewhere.
                        if (_allFramesAnalyzed)
                        {
                            // Builds the polynomial result. Each strip's accepted profiles are
                            // analysed together for line positions, the control line, profile and
                            // baseline. The T-line values come from that combined analysis or from
                            // per-frame averages, depending on _analysisFrequency.
                            _resHandler.PermitReadResult = false;
                            result.ReaderAnalysisType = _analysisType.ToString();
                            result.ReaderType = EReaderTypes.Android.ToString();
                            result.IsAnalysisOk = true;
                            result.TestStrips = new List<LateralFlowTestStrip>();
                            for (int i = 0; i < _numStrips; i++)
                            {
                                int nTLines = _resHandler.PointModel.StripInfoCollection[i].TestProfileRegion.Count;
                                int nCLines = _resHandler.PointModel.StripInfoCollection[i].ControlProfileRegion.Count;
                                AnalyserResult analysisResult = _analyser.OperateAnalysis(_listStripProfiles[i], _resHandler.PointModel.StripInfoCollection[i], this._baselineOrder);

                                LateralFlowTestStrip stripResult = new LateralFlowTestStrip();
                                stripResult.TLines = new List<LateralFlowTLine>();
                                for (int j = 0; j < nTLines; j++)
                                {
                                    LateralFlowTLine tlineResult = new LateralFlowTLine();
                                    if (_analysisFrequency == EAnalysisFrequency.Single)
                                    {
                                        tlineResult.TCRatio = analysisResult.TCRatio[j];
                                        tlineResult.TScore = analysisResult.TLineHeight[j];
                                    }
                                    else
                                    {
                                        float err1 = 0;
                                        float err2 = 0;
                                        // Each average covers every frame column, and the reported
                                        // errors are the population standard deviations.
                                        tlineResult.TCRatio = GetAverageMeasure(_listTCRatio[i], j, ref err1);
                                        tlineResult.TScore = GetAverageMeasure(_listTScore[i], j, ref err2);
                                        tlineResult.TCRatioError = err1;
                                        tlineResult.TScoreError = err2;
                                    }
                                    tlineResult.TPeakPosition = (int)analysisResult.TLinePosition[j];
                                    stripResult.TLines.Add(tlineResult);
                                }
                                LateralFlowCLine clineResult = new LateralFlowCLine();
                                clineResult.CScore = analysisResult.CLineHeight;
                                clineResult.CPeakPosition = (int)analysisResult.CLinePosition;
                                stripResult.CLine = clineResult;

                                stripResult.Profile = analysisResult.Profile;
                                stripResult.Baseline = analysisResult.Baseline;
                                // The crop uses the homography of the frame that completed the
                                // scan.
                                stripResult.StripImageBase64 = GetStripImageBase64(data.Image, i, homography);
                                result.TestStrips.Add(stripResult);
                                if (_resHandler.TestType.SaveFullImage)
                                {
                                    // Encodes the frame of this call. It sits inside the strip
                                    // loop, so the field is set again for each strip.
                                    result.FullImageBase64 = GetFullImageBase64(data.Image);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Averages row testLineIdx across all N columns and returns the population standard
        /// deviation, dividing by N, through error. For example, a row {2, 4} gives a mean of 3, a
        /// variance of (1 + 1) / 2 = 1 and an error of 1.
        /// </summary>
        private float GetAverageMeasure(float[,] array, int testLineIdx, ref float error)
        {
            int N = array.GetLength(1);
            float meanVal = 0;
            float variance = 0;
            for (int i = 0; i < N; i++)
            {
                meanVal += array[testLineIdx, i];
            }
            meanVal /= N;
            for (int i = 0; i < N; i++)
            {
                variance += (array[testLineIdx, i] - meanVal) * (array[testLineIdx, i] - meanVal);
            }
            variance /= N;
            error = (float)Math.Sqrt(variance);
            return meanVal;
        }

        /// <summary>
        /// Creates a new fitter for each job using the handler's profile model, 5 and _mfaMaxMSE,
        /// then fits starting from the shared parameters. A successful fit copies its parameters
        /// back, counts the frame and stores the profile. A failed fit flags the strip and leaves
        /// the count unchanged, so another frame is needed.
        /// </summary>
        private void DoMFAAnalysis(int iteration, int idxStrip, float[] profile)
        {
            Logger.Print("thread {0} Analysis strip {1} started...", iteration, idxStrip);
            _mfa = new ModelFitterAnalyser(_resHandler.ProfileModel, 5, this._mfaMaxMSE, default(EModeMFA), null);
            // A single stopwatch is shared by all jobs. This works because the loop runs jobs one
            // at a time, and each use ends with a reset.
            _stopwatch.Start();
            EResultProfileFit result = _mfa.FitModel(profile, this._parametersProfileModel);
            _stopwatch.Stop();
            Logger.Print("thread {0} Analysis strip {1} finished...", iteration, idxStrip);
            Logger.Print("Time elapsed: {0}", _stopwatch.Elapsed);
            _stopwatch.Reset();

            if (result == EResultProfileFit.Ok)
            {
                for (int i = 0; i < _parametersProfileModel.Length; i++)
                {
                    _parametersProfileModel[i] = _mfa.ProfileParameters[i];
                }
                ResultDALREBEX = EResultDALREBEX.Passed;
                FaultyStrips[idxStrip] = FaultyStrip.None;
                _counter[idxStrip]++;
                _listStripProfiles[idxStrip].Add(profile);
            }
            else
            {
                ResultDALREBEX = EResultDALREBEX.Failed;
                FaultyStrips[idxStrip] = FaultyStrip.Faulty;
            }
        }

        /// <summary>
        /// Analyses one profile, records its T-line heights and T/C ratios in column iteration, and
        /// then counts the frame and stores the profile. Every job is counted, whatever its scores.
        /// </summary>
        private void DoPolynomialAnalysis(int iteration, int idxStrip, float[] profile)
        {
            Logger.Print("thread {0} Analysis strip {1} started...", iteration, idxStrip);
            _stopwatch.Start();
            AnalyserResult analysisResult = _analyser.OperateAnalysis(profile, _resHandler.PointModel.StripInfoCollection[idxStrip], this._baselineOrder);
            _stopwatch.Stop();
            Logger.Print("thread {0} Analysis strip {1} finished...", iteration, idxStrip);
            Logger.Print("Time elapsed: {0}", _stopwatch.Elapsed);
            _stopwatch.Reset();

            // The number of rows written follows the analyser's T-line count, while the arrays
            // were sized from TestProfileRegion.Count.
            for (int i = 0; i < analysisResult.TLineHeight.Count; i++)
            {
                _listTScore[idxStrip][i, iteration] = analysisResult.TLineHeight[i];
                _listTCRatio[idxStrip][i, iteration] = analysisResult.TCRatio[i];
            }
            _counter[idxStrip]++;
            _listStripProfiles[idxStrip].Add(profile);
        }

        /// <summary>
        /// Encodes the frame as base64 PNG and the homography as text, then appends both under the
        /// frame number. Incrementing _savingCounter is what lets the collection loop end.
        /// </summary>
        private void DoCollectData(int num, EvrimexImageBase img, Matrix h)
        {
            // The 'as' cast yields null if the image is not an EvrimexImage.
            EvrimexImage evrimexImage = img as EvrimexImage;

            var imageString = GetFullImageBase64(evrimexImage);
            var homogString = GetHomographyString(h);
            _collectionData.Add(new CollectionData
            {
                ImageNumber = num,
                Image = imageString,
                Homography = homogString
            });
            _savingCounter++;
        }

        /// <summary>
        /// Maps strip corners 0 and 3 through H into image coordinates and crops their bounding box
        /// with a 10-pixel margin. For example, mapped points (100, 50) and (140, 400) give left
        /// 90, top 40, width 60 and height 370. Android's Bitmap.createBitmap rejects a rectangle
        /// that extends past the source bitmap.
        /// </summary>
        private string GetStripImageBase64(EvrimexImage image, int stripNum, Matrix H)
        {
            Point2DF stripPoint1 = new Point2DF(
                _resHandler.PointModel.StripInfoCollection[stripNum].StripCorners[0][0],
                _resHandler.PointModel.StripInfoCollection[stripNum].StripCorners[0][1]
                );
            Point2DF stripPoint2 = new Point2DF(
                _resHandler.PointModel.StripInfoCollection[stripNum].StripCorners[3][0],
                _resHandler.PointModel.StripInfoCollection[stripNum].StripCorners[3][1]
            );

            // Projective mapping: the third row of H gives the divisor that turns the homogeneous
            // result back into pixel coordinates.
            float denomW = (float)(H[2, 0] * stripPoint1.X + H[2, 1] * stripPoint1.Y + H[2, 2]);
            float stripPoint1u = (float)((H[0, 0] * stripPoint1.X + H[0, 1] * stripPoint1.Y + H[0, 2]) / denomW);
            float stripPoint1v = (float)((H[1, 0] * stripPoint1.X + H[1, 1] * stripPoint1.Y + H[1, 2]) / denomW);

            denomW = (float)(H[2, 0] * stripPoint2.X + H[2, 1] * stripPoint2.Y + H[2, 2]);
            float stripPoint2u = (float)((H[0, 0] * stripPoint2.X + H[0, 1] * stripPoint2.Y + H[0, 2]) / denomW);
            float stripPoint2v = (float)((H[1, 0] * stripPoint2.X + H[1, 1] * stripPoint2.Y + H[1, 2]) / denomW);

            int left = (int)(stripPoint1u - 10);
            int top = (int)(stripPoint1v - 10);
            int width = (int)(stripPoint2u + 10 - left);
            int height = (int)(stripPoint2v + 10 - top);
            var stripBitmap = Bitmap.CreateBitmap(image.ToBitmap(), left, top, width, height);
            MemoryStream stream = new MemoryStream();
            stripBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            return Convert.ToBase64String(stream.ToArray());
        }

        private string GetFullImageBase64(EvrimexImage image)
        {
            var bitmap = image.ToBitmap();
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            return Convert.ToBase64String(stream.ToArray());
        }

        /// <summary>
        /// Writes the matrix in row-major order, with each value followed by a space, so a 3×3
        /// matrix gives nine values and a trailing space. Values use default number formatting.
        /// </summary>
        private string GetHomographyString(Matrix homography)
        {
            var stringBuilder = new StringBuilder();
            for (int i = 0; i < homography.RowDimension; i++)
            {
                for (int j = 0; j < homography.ColumnDimension; j++)
                {
                    stringBuilder.Append(homography[i, j] + " ");
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Ends a completed scan. It notifies the detector, cancels the background loop, clears the
        /// buffers and resets the fit parameters. A new cancellation source is needed before the
        /// next scan.
        /// </summary>
        public void Finished()
        {
            _detector.Finished();
            _started = false;
            if (_cts != null)
            {
                _cts.Cancel();
            }
            _collectionData.Clear();
            // The strips' lists exist once the analysis was set up; a scan left before that has none.
            for (int i = 0; i < _listStripProfiles.Count; i++)
            {
                _listStripProfiles[i].Clear();
                _listTScore.Clear();
                _listTCRatio.Clear();
            }
            _allFramesAnalyzed = false;
            // Restores the constructor's starting values so the next scan's first fit does not
            // start from this scan's results.
            _parametersProfileModel = new double[] { 1, 0, 0, 0, 0.5 };
            Logger.Log(LogLevel.DEBUG, "DALREBEXAnalysisAgent: Finished");
        }

        /// <summary>
        /// Performs the same reset as Finished, but calls the detector's Abort instead of Finished.
        /// </summary>
        public void Abort()
        {
            _detector.Abort();
            _started = false;
            if (_cts != null)
            {
                _cts.Cancel();
            }
            _collectionData.Clear();
            // The strips' lists exist once the analysis was set up; a scan left before that has none.
            for (int i = 0; i < _listStripProfiles.Count; i++)
            {
                _listStripProfiles[i].Clear();
                _listTScore.Clear();
                _listTCRatio.Clear();
            }
            _allFramesAnalyzed = false;
            _parametersProfileModel = new double[] { 1, 0, 0, 0, 0.5 };
            Logger.Log(LogLevel.DEBUG, "DALREBEXAnalysisAgent: Aborted");
        }
    }
}
