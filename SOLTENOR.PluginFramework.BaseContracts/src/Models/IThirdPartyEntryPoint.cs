/*
 * One call, OpenAtEntryPoint, that takes no arguments and returns nothing.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IThirdPartyEntryPoint
    {
        void OpenAtEntryPoint();
    }
}
