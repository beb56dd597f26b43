/*
 * Declares three bindable properties on Picker: ShowUnderline, PlaceholderColor and Placeholder.
 * Each has a property wrapper that reads and writes the bindable store, so bindings and direct
 * setters see the same value.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Picker that shows Placeholder in PlaceholderColor while the first item is selected; the
    /// underline shows only with ShowUnderline.
    /// </summary>
    public class CustomColoredPicker : Picker
    {
        public static readonly BindableProperty ShowUnderlineProperty = BindableProperty.Create(nameof(ShowUnderline), typeof(bool), typeof(CustomColoredPicker), false);
        /// <summary>
        /// Color.Gray is used until a PlaceholderColor is set.
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(CustomColoredPicker), Color.Gray);
        /// <summary>
        /// Null by default, so a picker with no Placeholder set has no placeholder text to show.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomColoredPicker), null);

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

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }
    }
}
