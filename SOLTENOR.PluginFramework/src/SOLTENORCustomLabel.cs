using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// Adds a font array and a line count as bindable properties, registered under their property
    /// names for bindings and XAML.
    /// </summary>
    public class SOLTENORCustomLabel : Label
    {
        #region Constants

        /// <summary>
        /// Backing field for <see cref="CustomFontStyle"/>
        /// </summary>
        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create(nameof(CustomFontStyle), typeof(string[]), typeof(SOLTENORCustomLabel), null);

        /// <summary>
        /// Backing field for <see cref="MultiLineNumber"/>
        /// </summary>
        public static readonly BindableProperty MultiLineProperty = BindableProperty.Create(nameof(MultiLineNumber), typeof(int), typeof(SOLTENORCustomLabel), -1);

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the custom font style
        /// </summary>
        public string[] CustomFontStyle
        {
            // Null unless set, since the backing property's default is null.
            get { return (string[])GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }


        /// <summary>
        /// Multilines the Label
        /// </summary>
        public int MultiLineNumber
        {
            // Reads -1 until a value is set; nothing in this class limits the range.
            get { return (int)GetValue(MultiLineProperty); }
            set { SetValue(MultiLineProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLTENORCustomLabel"/> class
        /// </summary>
        public SOLTENORCustomLabel()
        {
            
        }

        #endregion
    }
}
