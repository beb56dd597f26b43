/*
 * Maps a LateralFlowCLine to its DTO field by field; the reverse direction always throws
 * NotSupportedException.
 */
using System;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTestResultCLineDTOConverter : IDTOConverter<LateralFlowCLine, LateralFlowCLineDTO>
    {
        public LateralFlowCLine FromDTO(LateralFlowCLineDTO dto)
        {
            throw new NotSupportedException();
        }

        public LateralFlowCLineDTO ToDTO(LateralFlowCLine model)
        {
            // Each model property is copied to the DTO property of the same name; a property added
            // to LateralFlowCLine must also be listed here, or the DTO will not carry it.
            return new LateralFlowCLineDTO()
            {
                CPeakLowerBound = model.CPeakLowerBound,
                CPeakPosition = model.CPeakPosition,
                CPeakUpperBound = model.CPeakUpperBound,
                CScore = model.CScore,
                LeftMaximaIndex = model.LeftMaximaIndex,
                LeftMaximaValue = model.LeftMaximaValue,
                RightMaximaIndex = model.RightMaximaIndex,
                RightMaximaValue = model.RightMaximaValue
            };

        }
    }
}
