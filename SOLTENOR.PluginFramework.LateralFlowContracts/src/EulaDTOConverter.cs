/*
 * Converts an EulaDTO into a BaseEula by copying the valid-from date and then copying each locale
 * and URL pair into a new URL item. The reverse direction is not supported and always throws
 * NotSupportedException.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class EulaDTOConverter : IDTOConverter<BaseEula, EulaDTO>
    {
        public BaseEula FromDTO(EulaDTO dto)
        {
            var eula = new BaseEula();
            eula.ValidFrom = dto.valid_from;
            eula.URLs = new List<URL>();

            // A null urls list on the DTO throws here; an empty list gives an empty URLs list.
            foreach (var url in dto.urls)
            {
                var item = new URL();
                item.Locale = url.Locale;
                item.Url = url.Url;
                eula.URLs.Add(item);
            }

            return eula;
        }

        public EulaDTO ToDTO(BaseEula model)
        {
            throw new System.NotSupportedException();
        }
    }
}
