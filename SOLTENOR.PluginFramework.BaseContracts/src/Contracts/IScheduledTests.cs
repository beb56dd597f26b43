/*
 * Opens scheduled tests, counts due ones, and deletes a completed test by type and location.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IScheduledTests
    {
        void OpenScheduledTests();
        Task<int> NumberOfDueTests();
        Task DeleteCompletedTest(ScheduledTestType type, int locationId);
    }
}
