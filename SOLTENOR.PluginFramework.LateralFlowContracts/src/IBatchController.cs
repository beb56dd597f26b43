using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Encapsulates a method of retrieving a batch from the underlying repository
    /// based on a given identifier.
    /// </summary>
    public interface IBatchController
    {
        /// <summary>
        /// Returns a batch based on the given index, a usually a name.
        /// </summary>
        /// <param name="index"> The name of the batch. </param>
        /// <returns> The instance of the batch with the given name.</returns>
        Task<BaseBatch> GetBatchFromRepoByBatchNumber(string index);
    }
}
