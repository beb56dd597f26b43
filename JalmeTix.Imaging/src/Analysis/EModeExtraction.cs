namespace JalmeTix.Imaging.Analysis
{
    /// <summary>
    /// How a strip profile is sampled from the image.
    /// </summary>
    public enum EModeExtraction
    {
        // NearestNeighbour and Standard are one: Standard is the default extraction, which is
        // nearest neighbour (AnalyserBase.ExtractProfile's default).
        NearestNeighbour = 0,
        Standard = NearestNeighbour,
        BilinearInterpolation = 1
    }
}
