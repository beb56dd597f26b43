/*
 * Picker variant that holds bindable icon, custom font and underline settings, with each CLR
 * property forwarding to GetValue and SetValue on its static BindableProperty.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// Derives from Picker directly, not from SOLTENORCustomPicker, so it has no PlaceholderColor
    /// property.
    /// </summary>
    public class SOLTENORCustomPickerOld : Picker
    {
        #region Constants

        public static readonly BindableProperty IconVisibleProperty = BindableProperty.Create<SOLTENORCustomPicker, bool>(p => p.IsIconVisible, false);
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create<SOLTENORCustomPicker, Style>(p => p.IconSource, new Style(typeof(Image)));
        /// <summary>
        /// Keyed by nameof and owned by SOLTENORCustomPickerOld, so it is separate from
        /// SOLTENORCustomPicker's CustomFontStyle.
        /// </summary>
        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create(nameof(CustomFontStyle), typeof(string[]), typeof(SOLTENORCustomPickerOld), null);
        /// <summary>
        /// Like CustomFontProperty, this is registered with this class as owner and defaults to
        /// false.
        /// </summary>
        public static readonly BindableProperty ShowUnderlineProperty = BindableProperty.Create(nameof(ShowUnderline), typeof(bool), typeof(SOLTENORCustomPickerOld), false);

        #endregion

        #region Properties

        /// <summary>
        /// Casts the stored object back to bool, and the default false applies until a value is
        /// set.
        /// </summary>
        public bool IsIconVisible
        {
            get { return (bool)GetValue(IconVisibleProperty); }
            set { SetValue(IconVisibleProperty, value); }
        }

        /// <summary>
        /// Returns the Style built once in the static initializer until another Style is set.
        /// </summary>
        public Style IconSource
        {
            get { return (Style)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        /// <summary>
        /// Returns null until a font list is set, because CustomFontProperty has no other default.
        /// </summary>
        public string[] CustomFontStyle
        {
            get { return (string[])GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }

        public bool ShowUnderline
        {
            get { return (bool)GetValue(ShowUnderlineProperty); }
            set { SetValue(ShowUnderlineProperty, value); }
        }

        #endregion

    }
}
