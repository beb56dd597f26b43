/*
 * Contract with one call, OpenPage, that shows the user account page.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IUserAccountPageStart
    {
        void OpenPage();
    }
}
