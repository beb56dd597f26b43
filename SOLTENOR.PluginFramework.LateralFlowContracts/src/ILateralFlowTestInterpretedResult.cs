using System.Collections.ObjectModel;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// An interpreted test result that holds a set of interpretations, along with a JSON form of
    /// the whole result.
    /// </summary>
    public interface ILateralFlowTestInterpretedResult : IBaseResult, ILateralFlowTestResult
    {
        /// <summary>
        /// A json representation of the entire result.
        /// </summary>
        string InterpretationJson { get; set; }

        /// <summary>
        /// The group of interpretations that are part of this result
        /// </summary>
        ObservableCollection<LateralFlowInterpretation> Interpretations { get; set; }
    }
}
