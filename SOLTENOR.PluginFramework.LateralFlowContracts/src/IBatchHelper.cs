using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Gets batches from a barcode or by name, and checks whether a batch has expired.
    /// </summary>
    public interface IBatchHelper
    {
        /// <summary>
        /// Reads a barcode and returns the model that the batch is chosen from.
        /// </summary>
        Task<IBarcodeReadModel> BatchFromBarcode();

        /// <summary>
        /// Takes in a string, batchName, and returns the matching item from
        /// the list of batches.
        /// </summary>
        /// <param name="batchName">The name of the batch to be picked from the list.</param>
        /// <returns>The batch from the list, or null if the string was not found.</returns>
        BaseBatch GetBatchFromRepoByName(string batchName);

        bool IsBatchExpired(BaseBatch batch);
    }
}
