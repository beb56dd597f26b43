using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Encapsulates a barcode reading stragegy.
    /// Returns a list in the format {Batch Name, Reader Name, Immunoassay}
    /// </summary>
    public interface IBarcodeReader
    {
        /// <summary>
        /// Returns a list in the format {Batch Name, Reader Name, Immunoassay}
        /// </summary>
        Task<List<string>> ReadBarcode(string topText, string bottomText);
        
        /// <summary>
        /// Returns if the barcode read batch is date valid
        /// </summary>
        bool IsBarcodeDateValid();

        /// <summary>
        /// Returns if the barcode read batch is date valid
        /// </summary>
        /// <param name="batchID">The batch to check the date for</param>
        bool IsBarcodeDateValid(string batchID);

        /// <summary>
        /// Returns if the barcode read batch is valid
        /// </summary>
        bool IsBarcodeValid();

        /// <summary>
        /// Returns if the barcode read batch is valid
        /// </summary>
        /// <param name="batchID">The batch to check against</param>
        bool IsBarcodeValid(string batchID);

        /// <summary>
        /// Returns the underlying barcode model used
        /// </summary>
        IBarcodeReadModel GetBarcodeReadModel();
    }
}
