/*
 * Holds the state of one test run and receives its results. The state covers location, scheduling,
 * reference flag, titre, IFU and batch ID, plus the imaging models, classifiers and configuration
 * used to interpret strips, and the test type. New results come in through GetNewResult,
 * GetNewResults or GetNewManualResult and are shown with DisplayResult. Abort stops the run.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using JalmeTix.Imaging.Analysis;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.PointModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IResultHandler
    {
        bool PermitReadResult { get; set; }

        int LocationID { get; set; }

        bool IsScheduled { get; set; }

        bool IsReference { get; set; }

        double Titre { get; set; }

        double IFU { get; set; }

        string BatchID { get; set; }

        /// <summary>
        /// Only the single-result path is asynchronous and returns a bool; the list and manual
        /// variants return nothing.
        /// </summary>
        Task<bool> GetNewResult(ApplicationResultModel result);

        void GetNewResults(List<ApplicationResultModel> ResultList);

        Task<string> GetNewCameraCheck();

        void GetNewManualResult(ApplicationResultModel model);

        void DisplayResult(ApplicationResultModel result);

        EModeDALREBEX ModeDALREBEX { get; set; }
        
        Model PointModel { get; set; }

        ForestClassifier Classifier { get; set; }

        List<ForestClassifier> ColourClassifiers { get; set; }

        ProfileModel ProfileModel { get; set; }

        InterpreterConfiguration InterpreterConfiguration { get; set; }

        Size SizeDALREBEX { get; set; }

        ITestType TestType { get; set; }

        /// <summary>
        /// Result has only a getter, while CurrentResult and MultiResult can also be set.
        /// </summary>
        ApplicationResultModel Result { get; }

        List<ApplicationResultModel> MultiResult { get; set; }

        ApplicationResultModel CurrentResult { get; set; }

        void Abort();

        /// <summary>
        /// Adds a data field to the result as a key and a string value.
        /// </summary>
        void AddResultDataField(string key, string val);
    }
}
