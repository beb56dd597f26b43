/*
 * Extends the Forms Picker with bindable settings for an icon, a custom font list, an underline
 * flag and a placeholder color. All five properties use the nameof-based Create overload, which
 * names SOLTENORCustomPicker as the declaring type. Each CLR property forwards to GetValue and
 * SetValue.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    public class SOLTENORCustomPicker : Picker
    {
        #region Constants

        public static readonly BindableProperty IconVisibleProperty = BindableProperty.Create(nameof(IsIconVisible), typeof(bool), typeof(SOLTENORCustomPicker), false);
        /// <summary>
        /// The default Style for Image is built once when the type initializes and is the one
        /// default object for every picker.
        /// </summary>
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(Style), typeof(SOLTENORCustomPicker), new Style(typeof(Image)));
        /// <summary>
        /// CustomFontStyle is a string array with a null default, so readers must handle null
        /// before the first assignment.
        /// </summary>
        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create(nameof(CustomFontStyle), typeof(string[]), typeof(SOLTENORCustomPicker), null);
        public static readonly BindableProperty ShowUnderlineProperty = BindableProperty.Create(nameof(ShowUnderline), typeof(bool), typeof(SOLTENORCustomPicker), false);
        /// <summary>
        /// PlaceholderColor defaults to gray rather than Color.Default.
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(SOLTENORCustomPicker), Color.Gray);

        #endregion

        #region Properties

        public bool IsIconVisible
        {
            get { return (bool)GetValue(IconVisibleProperty); }
            set { SetValue(IconVisibleProperty, value); }
        }

        public Style IconSource
        {
            get { return (Style)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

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

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        #endregion
    }
}
