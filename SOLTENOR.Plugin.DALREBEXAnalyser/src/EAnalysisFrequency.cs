/*
 * Chooses whether analysis runs once or once per frame.
 */
using System;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
    public enum EAnalysisFrequency
    {
        Single,
        PerFrame
    }
}
