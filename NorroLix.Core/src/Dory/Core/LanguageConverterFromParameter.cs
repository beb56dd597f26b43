/*
 * Translates the binding's converter parameter, not the bound value, into display text through the
 * first registered language provider.
 */
using System;
using System.Globalization;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace Dory.Core
{
    public class LanguageConverterFromParameter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is not a string becomes a null key, which is passed to GetText as
            // is.
            string text = parameter as string;
            string languageKey = text;
            var languageProvider = Soltenor.ResolveFirst<ILanguageProvider>();
            string textOut = languageProvider.GetText(languageKey);
            return textOut;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
