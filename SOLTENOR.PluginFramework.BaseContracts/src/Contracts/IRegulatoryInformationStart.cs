/*
 * Contract for opening the regulatory information page, without arguments or result.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IRegulatoryInformationStart
    {
        void OpenPage();
    }
}
