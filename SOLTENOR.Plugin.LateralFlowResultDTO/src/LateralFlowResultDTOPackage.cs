/*
 * Supplies the converter and DTO types for lateral flow test results. Each property read builds a
 * new instance, so no two callers share a converter or DTO object.
 */
using System;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowResultDTOPackage : ILateralFlowTestDTOPackage
    {
        public IDTOConverter<LateralFlowTestInterpretedResult, ILateralFlowTestDTO> Converter
        {
            get
            {
                // A new converter on every read; the converter has no fields, so this costs only
                // an allocation.
                return new LateralFlowTestResultDTOConverter();
            }
        }

        public ILateralFlowTestDTO DTO
        {
            get
            {
                return new LateralFlowTestResultDTO();
            }
        }
    }
}
