/*
 * Loads the test types from a multi-test file, and loads one test type's configuration into a
 * result handler. Both steps have an asynchronous and a synchronous form.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IPMFInfoLoaderService
    {
        Task<List<ITestType>> LoadMultiTestFileAsync();
        /// <summary>
        /// An ITestType from the list that LoadMultiTestFileAsync returns can be passed here.
        /// </summary>
        Task LoadTestConfigurationAsync(ITestType testType, IResultHandler resultHandler);
        
        // Sychronisation:
        List<ITestType> LoadMultiTestFile();
        void LoadTestConfiguration(ITestType testType, IResultHandler resultHandler);
    }
}
