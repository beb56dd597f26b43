using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Pairs a DTO with the converter that maps it to and from an interpreted result.
    /// </summary>
    public interface ILateralFlowTestDTOPackage
    {
        /// <summary>
        /// The DTO object.
        /// </summary>
        ILateralFlowTestDTO DTO { get; }

        /// <summary>
        /// The converter for the DTO
        /// </summary>
        IDTOConverter<LateralFlowTestInterpretedResult, ILateralFlowTestDTO> Converter { get; } 
    }
}
