/*
 * Contract for opening the About page, with no argument or result.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IAboutPageStart
    {
        void OpenPage();
    }
}
