using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Encapsulates the data required for barcode reader plugins.
    /// </summary>
    public interface IBarcodeReadModel
    {
        /// <summary>
        /// Returns a value indicating whether the given data is valid.
        /// E.g. the barcode data will return values depending on what plugins
        /// haev been initialised and a user response
        /// </summary>
        /// <returns>true = Data valid. false = Invalid data.</returns>
        bool VerifyData();

        /// <summary>
        /// Returns whether the Barcode is Date Valid
        /// </summary>
        /// <returns>Valid/Invalid</returns>
        bool IsDateValid();

        /// <summary>
        /// Returns the Batch selected based on the configuration of the 
        /// plugins at the time.
        /// </summary>
        /// <returns>A batch which has been selected. </returns>
        BaseBatch SelectedBatch();

        /// <summary>
        /// Returns the raw string data from the barcode scan
        /// </summary>
        List<string> BarcodeData();
    }
}
