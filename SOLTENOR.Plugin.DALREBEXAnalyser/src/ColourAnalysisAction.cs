using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.ImageBasics;
using System;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
    /// <summary>
    /// Helper class for for executing analysis function to either single frame or each frame.
    /// </summary>
    public class ColourAnalysisAction
    {
        public int Iteration { get; set; }

        public EvrimexImageBase Image { get; set; }

        public Matrix Homography { get; set; }

        /// <summary>
        /// Invoked with the iteration, image and homography stored on this instance, in that order.
        /// </summary>
        public Action<int, EvrimexImageBase, Matrix> Action { get; set; }
    }
}
