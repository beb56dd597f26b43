/*
 * Contract for opening the Contact Us page, with no argument or result.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IContactUsPageStart
    {
        void OpenPage();
    }
}
