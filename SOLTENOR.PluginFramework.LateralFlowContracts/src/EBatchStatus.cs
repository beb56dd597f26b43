namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Encapsulates a return value of barcode validation.
    /// </summary>
    public enum EBatchStatus
    {
        /// <summary>
        /// Only Valid means the batch can be used; every other value is a reason for rejecting it.
        /// </summary>
        Valid,
        Expired,
        InvalidBarcodeType,
        NotRecognised,
        TestTypeError,
        ThresholdError
    }
}
