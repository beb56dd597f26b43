/*
 * Translates a language key into display text. The key comes from the bound value when that is a
 * string, or from the parameter only when the value is null; every other case yields an empty
 * string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null, non-string value, for example 5, returns empty even when a string
            // parameter is given.
            if (value != null)
            {
                if (value.GetType().ToString() == "System.String")
                {
                    var languageKey = (string)value;
                    return Soltenor.Resolve<ILanguageProvider>().GetText(languageKey);
                }
            }
            else if (parameter != null && parameter.GetType().ToString() == "System.String")
            {
                var languageKey = parameter.ToString();
                return Soltenor.Resolve<ILanguageProvider>().GetText(languageKey);
            }
            return String.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
