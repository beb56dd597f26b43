/*
 * Opens a manual test view, either with no arguments or for a location and a scheduled flag.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IManualTest
    {
        void ShowViewModel();
        void ShowViewModel(int locationId, bool isScheduled);
    }
}
