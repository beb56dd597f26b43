/*
 * Two-way converter contract between a model type L and a DTO type R.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IDTOConverter<L, R>
    {
        L FromDTO(R dto);

        R ToDTO(L model);
    }
}
