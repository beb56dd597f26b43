/*
 * Contract that clears the stored email address, with no result.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IEmailEntry
    {
        void ResetStoredEmail();
    }
}
