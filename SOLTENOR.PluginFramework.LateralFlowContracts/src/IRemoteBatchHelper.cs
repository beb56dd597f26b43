/*
 * Handles test batches. It reads a batch from a barcode, fetches one by batch ID, and checks a
 * batch against test types and strip interpretation info.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IRemoteBatchHelper
    {
        Task<IBarcodeReadModel> BatchFromBarcode();
        Task<BaseBatch> GetBatchFromRepoByBatchID(string id);
        Task<BatchWithStatus> CheckBatch(ObservableCollection<TestType> Tests, List<StripInterpretationInfo> strips, string batchID);
        /// <summary>
        /// Takes the BatchWithStatus that CheckBatch returns and gives back a BaseResult set up
        /// from it.
        /// </summary>
        BaseResult SetupResult(BaseResult result, BatchWithStatus batch);
    }
}
