namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// Strip analysis method, parsed by name from the "DALREBEXAnalysisType" setting.
    /// </summary>
    public enum EAnalysisType
    {
        Polynomial = 0,
        // MFA and HAND_TUNED_MODEL are one: the model fitter analysis, which fits the hand-tuned
        // ProfileModel (loaded only for HAND_TUNED_MODEL, used only on the MFA path).
        MFA = 1,
        HAND_TUNED_MODEL = MFA
    }
}
