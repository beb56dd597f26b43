namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Represents the bellelix result outputted by the interpreter.
    /// </summary>
    public interface IBellelixResult
    {
        /// <summary>
        /// The name of the sample in the interpretation
        /// </summary>
        string SampleName { get; set; }

        /// <summary>
        /// The dilution of the sample in the interpretation
        /// </summary>
        string Dilution { get; set; }

        /// <summary>
        /// The IFU of the interpretation
        /// </summary>
        double IFU { get; set; }

        /// <summary>
        /// The MOI of the interpretation
        /// </summary>
        double MOI { get; set; }

        /// <summary>
        /// Whether or not the sample in the interpretation is a std curve sample
        /// </summary>
        bool IsRefSample { get; set; }

        /// <summary>
        /// The name of the reference the sample is compared against.
        /// </summary>
        string RefName { get; set; }

        /// <summary>
        /// The unit in which the Titre is given.
        /// </summary>
        string Unit { get; set; }

        /// <summary>
        /// The titre value for the sample.
        /// </summary>
        double Titre { get; set; }

        double GV { get; set; }
    }
}
