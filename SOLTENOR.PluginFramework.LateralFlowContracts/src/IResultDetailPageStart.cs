/*
 * Opens the detail view of a result; by default it is result number 1, not posted and not a
 * multi-result.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IResultDetailPageStart
    {
        void OpenResultDetail(ApplicationResultModel model, bool postResult = false, bool multiResult = false, int resultNumber = 1);
    }
}
