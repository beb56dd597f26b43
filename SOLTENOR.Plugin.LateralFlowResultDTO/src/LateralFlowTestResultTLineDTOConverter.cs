/*
 * Copies a LateralFlowTLine model into a LateralFlowTLineDTO. The strip converter calls ToDTO once
 * for each T line on a strip, in list order.
 */
using System;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowTestResultTLineDTOConverter : IDTOConverter<LateralFlowTLine, LateralFlowTLineDTO>
    {
        public LateralFlowTLine FromDTO(LateralFlowTLineDTO dto)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// All nine values are copied as they are, with the model's TPeakPosition going into the
        /// DTO's TPeakPostion; a null model throws NullReferenceException on the first read.
        /// </summary>
        public LateralFlowTLineDTO ToDTO(LateralFlowTLine model)
        {
            return new LateralFlowTLineDTO()
            {
                TCRatio = model.TCRatio,
                TPeakLowerBound = model.TPeakLowerBound,
                TPeakPostion = model.TPeakPosition,
                TPeakUpperBound = model.TPeakUpperBound,
                TScore = model.TScore,
                LeftMaximaIndex = model.LeftMaximaIndex,
                LeftMaximaValue = model.LeftMaximaValue,
                RightMaximaIndex = model.RightMaximaIndex,
                RightMaximaValue = model.RightMaximaValue,
            };
        }
    }
}
