/*
 * Holds captured image pixels as integers with the preview's width and height.
 */
namespace SOLTENOR.Plugin.GartaRen
{
	public class CaptureData
	{
		public int[] ImageInts { get; set; }
		public int PreviewWidth { get; set; }
		public int PreviewHeight { get; set; }
	}
}
