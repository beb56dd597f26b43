/*
 * Copies every field of a LateralFlowTLine into a new LateralFlowTLineDTO in one object
 * initializer; the strip converter calls ToDTO once for each test line.
 */
using System;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTestResultTLineDTOConverter : IDTOConverter<LateralFlowTLine, LateralFlowTLineDTO>
    {
        public LateralFlowTLine FromDTO(LateralFlowTLineDTO dto)
        {
            throw new NotImplementedException();
        }

        public LateralFlowTLineDTO ToDTO(LateralFlowTLine model)
        {
            // Each value is copied as it is, with no rounding or range check; TPeakPosition lands
            // in the DTO's TPeakPostion property, and a null model throws.
            return new LateralFlowTLineDTO
            {
                TCRatio = model.TCRatio,
                TPeakLowerBound = model.TPeakLowerBound,
                TPeakPostion = model.TPeakPosition,
                TPeakUpperBound = model.TPeakUpperBound,
                TScore = model.TScore,
                LeftMaximaIndex = model.LeftMaximaIndex,
                LeftMaximaValue = model.LeftMaximaValue,
                RightMaximaIndex = model.RightMaximaIndex,
                RightMaximaValue = model.RightMaximaValue
            };
        }
    }
}
