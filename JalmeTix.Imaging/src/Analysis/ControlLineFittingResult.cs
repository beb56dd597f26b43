using JalmeTix.Imaging.Algebra;

namespace JalmeTix.Imaging.Analysis
{
	/// <summary>
	/// Control line fitting result.
	/// </summary>
	public class ControlLineFittingResult
	{
		#region Properties

		/// <summary>
		/// Gets or sets the fitted profile.
		/// </summary>
		/// <value>The fitted profile.</value>
		public float[] FittedProfile
		{
			// Set by ControlLineProfileCorrection implementations; Success tells whether the fit
			// is to be used.
			get; set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="JalmeTix.Imaging.Analysis.ControlLineFittingResult"/> is success.
		/// </summary>
		/// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
		public bool Success
		{
			get; set;
		}

		#endregion
	}
}
