/*
 * Holds one raw barcode string for the IBarcodeReadModel contract and returns it as a one-item
 * list, while its date and data checks always pass and no batch is selected.
 */
using System.Collections.Generic;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.PluginFramework.BarcodeReadModel
{
    public class BarcodeReadModel : IBarcodeReadModel
    {
        public BarcodeReadModel(string barcode)
        {
            RawBarcode = barcode;
        }

        private string RawBarcode { get; set; }

        public List<string> BarcodeData()
        {
            // A null or empty barcode still yields a list with exactly one entry.
            return new List<string>() { RawBarcode };
        }

        public bool IsDateValid()
        {
            return true;
        }

        public BaseBatch SelectedBatch()
        {
            return null;
        }

        public bool VerifyData()
        {
            return true;
        }
    }
}
