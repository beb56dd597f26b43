/*
 * Loads test definitions and analysis settings from JSON files embedded as manifest resources of
 * the application core assembly, then hands the parsed objects to a result handler.
 * LoadMultiTestFile lists the available test types. LoadTestConfiguration takes one of them and
 * fills the handler with the reader size, point model, classifier, interpreter configuration,
 * profile model and colour classifiers, in that order. Model, classifier and interpreter
 * configuration files are first read as a wrapped object that carries a Version, which is written
 * back onto the test type; if that fails, the whole text is parsed as bare content. Each loader
 * has a synchronous and an async form with the same logic, and services are resolved lazily
 * through Soltenor and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework.BaseContracts;
using Newtonsoft.Json;
using JalmeTix.Imaging.Analysis;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.PointModel;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class DALREBEXInfoLoaderService : IPMFInfoLoaderService
    {
        /// <summary>
        /// Assembly whose manifest resources hold every JSON file read here. It is set once in the
        /// constructor.
        /// </summary>
        private Assembly _runningAssembly;
        /// <summary>
        /// Simple name of that assembly. Every resource name is built from it as name +
        /// ".Resources." + file name.
        /// </summary>
        private string _assemblyName;

        /// <summary>
        /// Backing fields for the lazily resolved services below. Each stays null until its
        /// property is first read.
        /// </summary>
        private ILoggerService _logger;
        private IDocumentsPathSourceService _pathSource;
        private IFileService _fileService;
        private IResourceProxy _resourceProxy;

        private ILoggerService Logger
        {
            // Resolves the service on first access and stores it. If the resolution returns null,
            // the ?? sees null again on the next access and the service is resolved again.
            get { return _logger = _logger ?? Soltenor.Resolve<ILoggerService>(); }
        }
        private IDocumentsPathSourceService PathSource
        {
            get { return _pathSource = _pathSource ?? Soltenor.Resolve<IDocumentsPathSourceService>(); }
        }
        private IFileService FileService
        {
            get { return _fileService = _fileService ?? Soltenor.Resolve<IFileService>(); }
        }
        private IResourceProxy Resources
        {
            get { return _resourceProxy = _resourceProxy ?? Soltenor.ResolveFirst<IResourceProxy>(); }
        }

        public DALREBEXInfoLoaderService()
        {
            // Resources are read from the application core assembly, not from the assembly that
            // holds this class, so every file named below must be embedded there.
            _runningAssembly = SOLTENORApplicationCore.Assembly;
            _assemblyName = _runningAssembly.GetName().Name;
        }


        /// <summary>
        /// Reads the resource named by the "TestsFileName" resource, for which
        /// "multitest_info.json" is passed as the second argument. It deserializes that resource
        /// into MultiTestJsonDataModel and returns its Tests in file order, with the file's Version
        /// copied onto each test.
        /// </summary>
        public async Task<List<ITestType>> LoadMultiTestFileAsync()
        {
            var loadedTests = new List<ITestType>();

            string multiTestSource = Resources.GetResource<string>("TestsFileName", "multitest_info.json");
            // For an assembly named App and the file multitest_info.json, the resource name is
            // App.Resources.multitest_info.json. A name that matches no resource gives a null
            // stream, and the StreamReader constructor then throws ArgumentNullException.
            Stream multiTestFileStream = _runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + multiTestSource);

            using (StreamReader reader = new StreamReader(multiTestFileStream))
            {
                string jsonString = await reader.ReadToEndAsync();
                MultiTestJsonDataModel deserializedMultiTest = JsonConvert.DeserializeObject<MultiTestJsonDataModel>(jsonString);

                loadedTests.Clear();
                foreach (TestType multiTest in deserializedMultiTest.Tests)
                {
                    // A null file Version leaves each test's MultiTestFileVersion as it was
                    // deserialized, rather than overwriting it with null.
                    if (deserializedMultiTest.Version != null)
                    {
                        multiTest.MultiTestFileVersion = deserializedMultiTest.Version;
                    }
                    loadedTests.Add(multiTest);
                }
            }
            return loadedTests;
        }
        /// <summary>
        /// Synchronous form of LoadMultiTestFileAsync, with identical resource lookup, parsing and
        /// version stamping.
        /// </summary>
        public List<ITestType> LoadMultiTestFile()
        {
            var loadedTests = new List<ITestType>();

            string multiTestSource = Resources.GetResource<string>("TestsFileName", "multitest_info.json");
            using (StreamReader reader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + multiTestSource)))
            {
                string jsonString = reader.ReadToEnd();

                MultiTestJsonDataModel deserializedMultiTest = JsonConvert.DeserializeObject<MultiTestJsonDataModel>(jsonString);

                loadedTests.Clear();
                foreach (TestType multiTest in deserializedMultiTest.Tests)
                {
                    if (deserializedMultiTest.Version != null)
                    {
                        multiTest.MultiTestFileVersion = deserializedMultiTest.Version;
                    }
                    loadedTests.Add(multiTest);
                }
            }
            return loadedTests;
        }


        /// <summary>
        /// Fills resultHandler for one test. It sets the test type, ANALYSIS mode and image size,
        /// then awaits the five loaders one after another. A failure in any loader propagates, so
        /// the handler properties after it stay unset.
        /// </summary>
        public async Task LoadTestConfigurationAsync(ITestType testType, IResultHandler resultHandler)
        {
            resultHandler.TestType = testType;
            resultHandler.ModeDALREBEX = EModeDALREBEX.ANALYSIS;

            float readerWidth;
            float readerHeight;
            // ReaderResolution, when present, must hold the width at index 0 and the height at
            // index 1. Without it the size defaults to 640 by 480.
            if (testType.ReaderResolution != null)
            {
                readerWidth  = testType.ReaderResolution[0];
                readerHeight = testType.ReaderResolution[1];
            }
            else
            {
                readerWidth  = 640f; 
                readerHeight = 480f;
            }
            // The int cast truncates toward zero, so a resolution entry of 639.9 becomes a width
            // of 639.
            resultHandler.SizeDALREBEX = new Size((int) readerWidth, (int) readerHeight); 

            resultHandler.PointModel = await LoadDALREBEXModelFileAsync(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Point Model JSON Parsed");

            resultHandler.Classifier = await LoadClassifierFileAsync(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Classifier JSON Parsed");

            resultHandler.InterpreterConfiguration = await LoadInterpreterConfigurationFileAsync(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Interpretation Configuration JSON Parsed");

            // ProfileModel and ColourClassifiers can both be set to null here; the two loaders
            // below explain when.
            resultHandler.ProfileModel = await LoadProfileModelFileAsync(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Test Profile Model JSON Parsed");

            resultHandler.ColourClassifiers = await LoadColourClassifiersFileAsync(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Test Colour Classifier JSON Loaded And Parsed");
        }

        /// <summary>
        /// First tries the wrapped format, an object holding Version and DALREBEXModelJson; if that
        /// fails it parses the whole file as a plain point model.
        /// </summary>
        public async Task<Model> LoadDALREBEXModelFileAsync(ITestType testType)
        {
            string jsonString;

            // A missing resource makes the StreamReader constructor throw before the try block is
            // reached, so that case never gets to the fallback. The text is read in full first so
            // the fallback can parse the same string again.
            Stream fileStream = _runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestDALREBEXModelFile);
            using (StreamReader reader = new StreamReader(fileStream))
            {
                jsonString = await reader.ReadToEndAsync();
            }
            // Only a JsonException or ArgumentNullException raised in this block leads to the
            // bare-content fallback below; any other exception propagates to the caller.
            try //use new json based dalrebex
            {
                DALREBEXModelJsonDataModel deserializedJsonModel = JsonConvert.DeserializeObject<DALREBEXModelJsonDataModel>(jsonString);
                // The version is written to the caller's testType before the inner load. It
                // therefore stays set even when LoadPointModelFile throws and the fallback runs.
                testType.TestDALREBEXModelFileVersion = deserializedJsonModel.Version;

                return DALREBEXLoader.LoadPointModelFile(deserializedJsonModel.DALREBEXModelJson);
            }
            catch (JsonException e)
            {
                Logger.Print("DALREBEX Model JSON Deserialization Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: DALREBEX Model JSON Deserialization Failed");
            }
            catch (ArgumentNullException e)
            {
                Logger.Print("Creation Of DALREBEX Model Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: Creation Of DALREBEX Model Failed");
            }

            Logger.Log(LogLevel.Debug, "Load Test Data - Point Model JSON Loaded");
            // Fallback that treats the whole resource text as the point model itself. If this also
            // throws, the exception reaches the caller after the error from the first attempt has
            // already been logged.
            return DALREBEXLoader.LoadPointModelFile(jsonString); //original
        }

        /// <summary>
        /// Applies the same two-step rule to the classifier file. It first tries a wrapped
        /// ClassifierJson with a Version, then falls back to the whole text as a classifier.
        /// </summary>
        public async Task<ForestClassifier> LoadClassifierFileAsync(ITestType testType)
        {
            string jsonString;

            Stream fileStream = _runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestDALREBEXClassifierFile);
            using (StreamReader reader = new StreamReader(fileStream))
            {
                jsonString = await reader.ReadToEndAsync();
            }
            try //use new json based dalrebex
            {
                ClassifierJsonDataModel deserializedJsonClassifier = JsonConvert.DeserializeObject<ClassifierJsonDataModel>(jsonString);
                // Like the model version, this is recorded on testType even if the classifier load
                // that follows fails.
                testType.TestDALREBEXClassifierFileVersion = deserializedJsonClassifier.Version;

                return DALREBEXLoader.LoadClassifierFile(deserializedJsonClassifier.ClassifierJson);
            }
            catch (JsonException e)
            {
                Logger.Print("DALREBEX Classifier JSON Deserialization Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: DALREBEX Classifier JSON Deserialization Failed");
            }
            catch (ArgumentNullException e)
            {
                Logger.Print("Creation Of DALREBEX Classifier Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: Creation Of DALREBEX Classifier Failed");
            }

            Logger.Log(LogLevel.Debug, "Load Test Data - Classifier JSON Loaded");
            // Fallback parse of the bare classifier text. Its exceptions are not caught here.
            return DALREBEXLoader.LoadClassifierFile(jsonString); //original
        }

        /// <summary>
        /// Applies the same rule to the interpreter configuration. The wrapped
        /// InterpreterConfigJson is passed to the InterpreterConfiguration constructor; if that
        /// attempt fails, the whole text is passed instead.
        /// </summary>
        public async Task<InterpreterConfiguration> LoadInterpreterConfigurationFileAsync(ITestType testType)
        {
            string jsonString;

            Stream fileStream = _runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestInterpretationConfigurationFile);
            using (StreamReader reader = new StreamReader(fileStream))
            {
                jsonString = await reader.ReadToEndAsync();
            }
            try //use new json based dalrebex
            {
                InterpreterConfigJsonDataModel deserializedJsonConfig = JsonConvert.DeserializeObject<InterpreterConfigJsonDataModel>(jsonString);
                testType.TestInterpretationConfigurationFileVersion = deserializedJsonConfig.Version;

                return new InterpreterConfiguration(deserializedJsonConfig.InterpreterConfigJson);
            }
            catch (JsonException e)
            {
                Logger.Print("DALREBEX Interpreter Config JSON Deserialization Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: DALREBEX Interpreter Config JSON Deserialization Failed");
            }
            catch (ArgumentNullException e)
            {
                Logger.Print("Creation Of DALREBEX Interpreter Config Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: Creation Of DALREBEX Interpreter Config Failed");
            }

            Logger.Log(LogLevel.Debug, "Load Test Data - Interpretation Configuration JSON Loaded");
            // Fallback that builds the configuration from the complete resource text.
            return new InterpreterConfiguration(jsonString); //original
        }

        /// <summary>
        /// Returns a profile model only when the configured analysis type is HAND_TUNED_MODEL and
        /// the test names a profile file. In every other case it returns null without reading any
        /// resource.
        /// </summary>
        public async Task<ProfileModel> LoadProfileModelFileAsync(ITestType testType)
        {
            string jsonString;
            // "DALREBEXAnalysisType" must hold a dotted value whose second part is an EAnalysisType
            // name, e.g. "X.HAND_TUNED_MODEL". An empty or undotted value throws an index error,
            // and an unknown name makes Enum.Parse throw.
            string dalrebexAnalysisActiveTypeString = Soltenor.ResolveFirst<IResourceProxy>().GetResource("DALREBEXAnalysisType", string.Empty).Split('.')[1];
            EAnalysisType dalrebexAnalysisActiveType = (EAnalysisType)Enum.Parse(typeof(EAnalysisType), dalrebexAnalysisActiveTypeString);
            // A null file name and an empty file name both count as no profile file.
            bool loadProfileType = !string.IsNullOrEmpty(testType.TestProfileModelFile);

            // The analysis type is read and parsed before this check, so a bad setting throws even
            // for tests that have no profile file.
            if (dalrebexAnalysisActiveType == EAnalysisType.HAND_TUNED_MODEL && loadProfileType)
            {
                Stream fileStream = _runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestProfileModelFile);
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    jsonString = await reader.ReadToEndAsync();
                }
                Logger.Log(LogLevel.Debug, "Load Test Data - Test Profile Model JSON Loaded");
                return new ProfileModel(jsonString);
            }
            
            return null;
        }

        /// <summary>
        /// Returns null when the test lists no colour classifier files and an empty list when the
        /// list is empty. Otherwise it returns one classifier per file, in list order.
        /// </summary>
        public async Task<List<ForestClassifier>> LoadColourClassifiersFileAsync(ITestType testType)
        {
            if (testType.TestColourClassifierFile != null)
            {
                string jsonString;
                List<ForestClassifier> colourClassifiers = new List<ForestClassifier>();
                // Files are read one at a time, each awaited before the next begins, so the output
                // order matches the input order.
                for (int i = 0; i < testType.TestColourClassifierFile.Count; i++)
                {
                    Stream fileStream = _runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestColourClassifierFile[i]);
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        jsonString = await reader.ReadToEndAsync();
                    }
                    // Each file is parsed as bare classifier content. Unlike
                    // LoadClassifierFileAsync, there is no wrapped-format attempt, no fallback and
                    // no version recorded.
                    ForestClassifier classifier = DALREBEXLoader.LoadClassifierFile(jsonString);
                    colourClassifiers.Add(classifier);
                }
                return colourClassifiers;
            }

            return null;
        }


        /// <summary>
        /// Synchronous form of LoadTestConfigurationAsync. It uses the same step order, the 640 by
        /// 480 default and the same truncation, but calls the synchronous loaders.
        /// </summary>
        public void LoadTestConfiguration(ITestType testType, IResultHandler resultHandler)
        {
            resultHandler.TestType = testType;
            resultHandler.ModeDALREBEX = EModeDALREBEX.ANALYSIS;

            float readerWidth;
            float readerHeight;
            if (testType.ReaderResolution != null)
            {
                readerWidth  = testType.ReaderResolution[0];
                readerHeight = testType.ReaderResolution[1];
            }
            else
            {
                readerWidth  = 640f;
                readerHeight = 480f;
            }
            resultHandler.SizeDALREBEX = new Size((int)readerWidth, (int)readerHeight);

            resultHandler.PointModel = LoadDALREBEXModelFile(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Point Model JSON Parsed");

            resultHandler.Classifier = LoadClassifierFile(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Classifier JSON Parsed");

            resultHandler.InterpreterConfiguration = LoadInterpreterConfigurationFile(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Interpretation Configuration JSON Parsed");

            resultHandler.ProfileModel = LoadProfileModelFile(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Test Profile Model JSON Parsed");

            resultHandler.ColourClassifiers = LoadColourClassifiersFile(testType);
            Logger.Log(LogLevel.Debug, "Load Test Data - Test Colour Classifier JSON Loaded And Parsed");
        }

        /// <summary>
        /// Synchronous form of LoadDALREBEXModelFileAsync, with the same fallback rule.
        /// </summary>
        public Model LoadDALREBEXModelFile(ITestType testType)
        {
            string jsonString;

            // As in the async form, a missing resource throws from the StreamReader constructor
            // outside the try block, so the fallback is not reached.
            using (StreamReader reader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestDALREBEXModelFile)))
            {
                jsonString = reader.ReadToEnd();
            }
            try //use new json based dalrebex
            {
                DALREBEXModelJsonDataModel deserializedJsonModel = JsonConvert.DeserializeObject<DALREBEXModelJsonDataModel>(jsonString);
                // The version is recorded before the inner load, as in the async form, so it
                // survives a failed wrapped load.
                testType.TestDALREBEXModelFileVersion = deserializedJsonModel.Version;

                return DALREBEXLoader.LoadPointModelFile(deserializedJsonModel.DALREBEXModelJson);
            }
            catch (JsonException e)
            {
                Logger.Print("DALREBEX Model JSON Deserialization Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: DALREBEX Model JSON Deserialization Failed");

            }
            catch (ArgumentNullException e)
            {
                Logger.Print("Creation Of DALREBEX Model Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: Creation Of DALREBEX Model Failed");
            }
            Logger.Log(LogLevel.Debug, "Load Test Data - Point Model JSON Loaded");
            // Fallback that parses the whole text as the point model.
            return DALREBEXLoader.LoadPointModelFile(jsonString); //original
        }

        /// <summary>
        /// Synchronous form of LoadClassifierFileAsync, with the same wrapped-then-bare rule and
        /// version recording.
        /// </summary>
        public ForestClassifier LoadClassifierFile(ITestType testType)
        {
            string jsonString;

            using (StreamReader reader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestDALREBEXClassifierFile)))
            {
                jsonString = reader.ReadToEnd();
            }

            try //use new json based dalrebex
            {
                ClassifierJsonDataModel deserializedJsonClassifier = JsonConvert.DeserializeObject<ClassifierJsonDataModel>(jsonString);
                testType.TestDALREBEXClassifierFileVersion = deserializedJsonClassifier.Version;

                return DALREBEXLoader.LoadClassifierFile(deserializedJsonClassifier.ClassifierJson);
            }
            catch (JsonException e)
            {
                Logger.Print("DALREBEX Classifier JSON Deserialization Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: DALREBEX Classifier JSON Deserialization Failed");
            }
            catch (ArgumentNullException e)
            {
                Logger.Print("Creation Of DALREBEX Classifier Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: Creation Of DALREBEX Classifier Failed");
            }
            Logger.Log(LogLevel.Debug, "Load Test Data - Classifier JSON Loaded");
            return DALREBEXLoader.LoadClassifierFile(jsonString); //original
        }

        /// <summary>
        /// Synchronous form of LoadInterpreterConfigurationFileAsync, with the same
        /// wrapped-then-bare rule and version recording.
        /// </summary>
        public InterpreterConfiguration LoadInterpreterConfigurationFile(ITestType testType)
        {
            string jsonString;

            using (StreamReader reader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestInterpretationConfigurationFile)))
            {
                jsonString = reader.ReadToEnd();
            }

            try //use new json based dalrebex
            {
                InterpreterConfigJsonDataModel deserializedJsonConfig = JsonConvert.DeserializeObject<InterpreterConfigJsonDataModel>(jsonString);
                testType.TestInterpretationConfigurationFileVersion = deserializedJsonConfig.Version;

                return new InterpreterConfiguration(deserializedJsonConfig.InterpreterConfigJson);
            }
            catch (JsonException e)
            {
                Logger.Print("DALREBEX Interpreter Config JSON Deserialization Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: DALREBEX Interpreter Config JSON Deserialization Failed");
            }
            catch (ArgumentNullException e)
            {
                Logger.Print("Creation Of DALREBEX Interpreter Config Failed: " + e);
                Logger.Log(LogLevel.Error, "ERROR: Creation Of DALREBEX Interpreter Config Failed");
            }

            Logger.Log(LogLevel.Debug, "Load Test Data - Interpretation Configuration JSON Loaded");
            return new InterpreterConfiguration(jsonString); //original
        }

        /// <summary>
        /// Synchronous form of LoadProfileModelFileAsync; the same "DALREBEXAnalysisType" format rule
        /// applies.
        /// </summary>
        public ProfileModel LoadProfileModelFile(ITestType testType)
        {
            string jsonString;
            // As in the async form, the proxy is resolved directly and the setting is parsed
            // before the file check.
            string dalrebexAnalysisActiveTypeString = Soltenor.ResolveFirst<IResourceProxy>().GetResource("DALREBEXAnalysisType", string.Empty).Split('.')[1];
            EAnalysisType dalrebexAnalysisActiveType = (EAnalysisType)Enum.Parse(typeof(EAnalysisType), dalrebexAnalysisActiveTypeString);
            bool loadProfileType = !string.IsNullOrEmpty(testType.TestProfileModelFile);

            if (dalrebexAnalysisActiveType == EAnalysisType.HAND_TUNED_MODEL && loadProfileType)
            {
                using (StreamReader reader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestProfileModelFile)))
                {
                    jsonString = reader.ReadToEnd();
                }
                Logger.Log(LogLevel.Debug, "Load Test Data - Test Profile Model JSON Loaded");
                return new ProfileModel(jsonString);
            }

            return null;
        }

        /// <summary>
        /// Synchronous form of LoadColourClassifiersFileAsync. A null list gives null, and each
        /// file is parsed as a bare classifier in list order.
        /// </summary>
        public List<ForestClassifier> LoadColourClassifiersFile(ITestType testType)
        {
            if (testType.TestColourClassifierFile != null)
            {
                string jsonString;
                List<ForestClassifier> colourClassifiers = new List<ForestClassifier>();

                for (int i = 0; i < testType.TestColourClassifierFile.Count; i++)
                {
                    using (StreamReader reader = new StreamReader(_runningAssembly.GetManifestResourceStream(_assemblyName + ".Resources." + testType.TestColourClassifierFile[i])))
                    {
                        jsonString = reader.ReadToEnd();
                    }

                    ForestClassifier classifier = DALREBEXLoader.LoadClassifierFile(jsonString);
                    colourClassifiers.Add(classifier);
                }

                return colourClassifiers;
            }

            return null;
        }
    }
}
