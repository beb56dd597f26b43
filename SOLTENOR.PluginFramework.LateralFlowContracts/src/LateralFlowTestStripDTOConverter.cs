/*
 * Turns a LateralFlowTestStrip into its DTO by handing each line to the T-line and C-line
 * converters and copying the arrays and the image directly.
 */
using System;
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowTestStripDTOConverter : IDTOConverter<LateralFlowTestStrip, LateralFlowTestStripDTO>
    {
        public LateralFlowTestStrip FromDTO(LateralFlowTestStripDTO dto)
        {
            throw new NotImplementedException();
        }

        public LateralFlowTestStripDTO ToDTO(LateralFlowTestStrip model)
        {
			var dto = new LateralFlowTestStripDTO();
			var tlConv = new LateralFlowTestResultTLineDTOConverter();
            var clConv = new LateralFlowTestResultCLineDTOConverter();

            // Baseline and Profile are assigned by reference, so the DTO and the model share the
            // same arrays.
            dto.Baseline = model.Baseline;
            dto.CLines = clConv.ToDTO(model.CLine);
            dto.Profile = model.Profile;
            dto.StripImageBase64 = model.StripImageBase64;
            dto.TLines = new List<LateralFlowTLineDTO>();
            // Produces one DTO per T-line, in the model's order; a null TLines list throws.
            foreach(var l in model.TLines)
            {
                dto.TLines.Add(tlConv.ToDTO(l));
            }

			return dto;
        }
    }
}
