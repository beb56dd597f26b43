/*
 * Contract with one Start call; IUserLoginPage.ShowLoginPage takes an instance of it.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IBasicDashboardStart
    {
        void Start();
    }
}
