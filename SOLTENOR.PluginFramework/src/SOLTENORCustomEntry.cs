/*
 * Extends the Forms Entry with bindable settings for an icon, a custom font list and an underline.
 * Each value is held in a static BindableProperty, and each CLR property forwards to GetValue and
 * SetValue. Bindings, styles and code that set a property directly therefore all read and write
 * the same stored value.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    public class SOLTENORCustomEntry : Entry
    {   
        #region Constants

        public static readonly BindableProperty IconVisibleProperty = BindableProperty.Create<SOLTENORCustomEntry, bool>(p => p.IsIconVisible, false);
        /// <summary>
        /// The default Style targets Image and is created once by the static initializer, so that
        /// one object is the default for every entry.
        /// </summary>
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create<SOLTENORCustomEntry, Style>(p => p.IconSource, new Style(typeof(Image)));
        /// <summary>
        /// Unlike the editor's string, this font setting is a string array with a null default, so
        /// CustomFontStyle returns null until it is assigned.
        /// </summary>
        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create(nameof(CustomFontStyle), typeof(string[]), typeof(SOLTENORCustomEntry), null);

        public static readonly BindableProperty UnderlineColorProperty = BindableProperty.Create<SOLTENORCustomEntry, Color>(p => p.UnderlineColor, Color.Default);
        public static readonly BindableProperty ShowUnderlineProperty = BindableProperty.Create(nameof(ShowUnderline), typeof(bool), typeof(SOLTENORCustomEntry), false);
        /// <summary>
        /// ShowUnderline defaults to false, and UnderlineWidth holds a double that defaults to 0.3.
        /// </summary>
        public static readonly BindableProperty UnderlineWidthProperty = BindableProperty.Create(nameof(UnderlineWidth), typeof(double), typeof(SOLTENORCustomEntry), 0.3);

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

        public Color UnderlineColor
        {
            get { return (Color)GetValue(UnderlineColorProperty); }
            set { SetValue(UnderlineColorProperty, value); }
        }

        public bool ShowUnderline
        {
            get { return (bool)GetValue(ShowUnderlineProperty); }
            set { SetValue(ShowUnderlineProperty, value); }
        }

        public double UnderlineWidth
        {
            get { return (double)GetValue(UnderlineWidthProperty); }
            set { SetValue(UnderlineWidthProperty, value); }
        }

        #endregion
    }

}
