using System;
using JalmeTix.Imaging.Algebra;

namespace JalmeTix.Imaging.Analysis
{
	/// <summary>
	/// Gaussian fit result.
	/// </summary>
	public class GaussianFitResult
	{
		#region Properties

		/// <summary>
		/// Gets or sets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public double[] Parameters
		{
			// Null until a fit sets it.
			get; set;
		}

		/// <summary>
		/// Gets or sets the r squared.
		/// </summary>
		/// <value>The r squared.</value>
		public float RSquared
		{
			// NaN marks a result that has no goodness-of-fit yet.
			get; set;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="JalmeTix.Imaging.Analysis.GaussianFitResult"/> class.
		/// </summary>
		public GaussianFitResult ()
		{
			Parameters = null;
			RSquared = Single.NaN;
		}
		#endregion

	}
}
