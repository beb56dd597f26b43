/*
 * Holds one image name together with the fit result obtained for it.
 */
namespace JalmeTix.Imaging.PointModel
{
	public class DatasetDALREBEXResult
	{
		public string ImageName { get; set; }

		public EResultDALREBEX ResultDALREBEX { get; set; }
	}
}
