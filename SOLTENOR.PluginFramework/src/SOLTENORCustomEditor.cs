/*
 * Adds a bindable CustomFontStyle string to the Forms Editor, defaulting to an empty string, with
 * the property reading and writing through CustomFontProperty.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    public class SOLTENORCustomEditor : Editor
    {
        public SOLTENORCustomEditor()
        {
        }

        public string CustomFontStyle
        {
            get { return (string)GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }

        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create<SOLTENORCustomEditor, string>(p => p.CustomFontStyle, string.Empty);
    }
}
