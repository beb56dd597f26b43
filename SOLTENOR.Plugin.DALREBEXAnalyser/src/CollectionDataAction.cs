/*
 * Holds one frame's number, image and homography together with a callback that accepts exactly
 * those three values.
 */
using JalmeTix.Imaging.Algebra;
using JalmeTix.Imaging.ImageBasics;
using System;

namespace SOLTENOR.Plugin.DALREBEXAnalyser
{
    public class CollectionDataAction
    {
        public int Number { get; set; }

        public EvrimexImageBase Image { get; set; }

        public Matrix Homography { get; set; }

        public Action<int, EvrimexImageBase, Matrix> Action { get; set; }
    }
}
