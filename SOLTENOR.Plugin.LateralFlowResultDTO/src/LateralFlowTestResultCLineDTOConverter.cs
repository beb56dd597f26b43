/*
 * Copies a LateralFlowCLine model into a LateralFlowCLineDTO. The strip converter calls ToDTO once
 * per strip, for that strip's single C line.
 */
using System;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowTestResultCLineDTOConverter : IDTOConverter<LateralFlowCLine, LateralFlowCLineDTO>
    {
        public LateralFlowCLine FromDTO(LateralFlowCLineDTO dto)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// All eight values are copied as they are, with no checks or rounding; a null model throws
        /// NullReferenceException on the first property read.
        /// </summary>
        public LateralFlowCLineDTO ToDTO(LateralFlowCLine model)
        {
            return new LateralFlowCLineDTO()
            {
                CPeakLowerBound = model.CPeakLowerBound,
                CPeakPosition = model.CPeakPosition,
                CPeakUpperBound = model.CPeakUpperBound,
                CScore = model.CScore,
                LeftMaximaIndex = model.LeftMaximaIndex,
                LeftMaximaValue = model.LeftMaximaValue,
                RightMaximaIndex = model.RightMaximaIndex,
                RightMaximaValue = model.RightMaximaValue,
            };
        }
    }
}
