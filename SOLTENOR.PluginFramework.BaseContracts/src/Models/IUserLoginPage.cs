/*
 * Shows the login page, given an IBasicDashboardStart and an AuthenticationStatus.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IUserLoginPage
    {
        void ShowLoginPage(IBasicDashboardStart dashboard, AuthenticationStatus status);
    }
}
