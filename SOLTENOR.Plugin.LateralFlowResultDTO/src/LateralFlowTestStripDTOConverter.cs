/*
 * Turns one LateralFlowTestStrip into a LateralFlowTestStripDTO. It passes the C line and each T
 * line through the matching line converter and carries the arrays and the image text across
 * unchanged.
 */
using System;
using System.Collections.Generic;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.LateralFlowResultDTO
{
    public class LateralFlowTestStripDTOConverter : IDTOConverter<LateralFlowTestStrip, LateralFlowTestStripDTO>
    {
        public LateralFlowTestStrip FromDTO(LateralFlowTestStripDTO dto)
        {
            throw new NotImplementedException();
        }

        public LateralFlowTestStripDTO ToDTO(LateralFlowTestStrip model)
        {
            var result = new LateralFlowTestStripDTO();

            // New line converters are built on each call; neither one holds state.
            var tLineDTOConverter = new LateralFlowTestResultTLineDTOConverter();
            var cLineDTOConverter = new LateralFlowTestResultCLineDTOConverter();

            // The DTO and the model share the Profile and Baseline arrays, so a change to either
            // one shows in both.
            result.Baseline = model.Baseline;
            // A null CLine makes the C line converter throw NullReferenceException before any T
            // line is converted.
            result.CLines = cLineDTOConverter.ToDTO(model.CLine);
            result.Profile = model.Profile;
            result.StripImageBase64 = model.StripImageBase64;
            result.TLines = new List<LateralFlowTLineDTO>();

            // T lines keep the model's order; a null TLines list throws NullReferenceException
            // here.
            foreach (LateralFlowTLine tLine in model.TLines)
            {
                result.TLines.Add(tLineDTOConverter.ToDTO(tLine));
            }

            return result;
        }
    }
}
