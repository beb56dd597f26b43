/*
 * Bundles an iteration, a strip index and a float profile with a callback taking those values.
 */
using System;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
	public class LateralFlowAnalysisAction
    {
        public int Iteration { get; set; }

        public int IdxStrip { get; set; }

        public float[] Profile { get; set; }

        public Action<int, int, float[]> Action { get; set; }
    }
}
