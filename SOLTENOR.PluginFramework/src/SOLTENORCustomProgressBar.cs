using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// Adds only a bindable colour; progress value and range still come from ProgressBar.
    /// </summary>
    public class SOLTENORCustomProgressBar : ProgressBar
    {
        #region Constants

        /// <summary>
        /// Bar colour reads Color.Red until a value is set or bound.
        /// </summary>
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create<SOLTENORCustomProgressBar, Color>(p => p.ProgressColor, Color.Red);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLTENORCustomProgressBar"/> class
        /// </summary>
        public SOLTENORCustomProgressBar() : base()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Sets or gets the progressbar color value
        /// </summary>
        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        #endregion
    }
}
