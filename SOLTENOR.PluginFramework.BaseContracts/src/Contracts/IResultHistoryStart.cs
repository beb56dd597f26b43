/*
 * Contract that starts the result history view model, without a result.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IResultHistoryStart
    {
        void StartViewModel();
    }
}
