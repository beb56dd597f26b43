namespace JalmeTix.Imaging.Analysis
{
	/// <summary>
	/// Baseline samples per profile index, with the MSE of the baseline fit.
	/// </summary>
	public class BaselineFitResult
	{
		/// <summary>
		/// Gets or sets the baseline.
		/// </summary>
		/// <value>The baseline.</value>
		public float[] Baseline
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the MSE.
		/// </summary>
		/// <value>The MSE.</value>
		public float MSE
		{
			get; set;
		}
		public BaselineFitResult ()
		{
		}
	}
}
