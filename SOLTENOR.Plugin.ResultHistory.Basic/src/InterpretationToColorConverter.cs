using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    /// <summary>
    /// Maps an interpretation text to the colour configured for it in application resources;
    /// one-way only, so binding back always fails.
    /// </summary>
    public class InterpretationToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If input is null, set to Black
            if (value == null)
            {
                return Color.Black;
            }
            // A non-string value throws here rather than falling back to the default colour.
            string interpretationValue = (string)value;

            int binCount = 0;
            Color returnColor;
            object negativeColor, defaultColor;

            // Rebuilt on every conversion, so resource changes take effect on the next binding
            // update.
            Dictionary<string, Color> binColorDictionary = new Dictionary<string, Color>();

            // Read BinCount
            if (Xamarin.Forms.Application.Current.Resources.TryGetValue("BinCount", out object count)) { binCount = (int)count; }

            // Read all BinColor and BinText and add to dictionary
            for (int i = 1; i < binCount + 1; i++)
            {
                // Bins run from 1 to BinCount inclusive; a bin missing either its colour or its
                // text is skipped.
                if (Xamarin.Forms.Application.Current.Resources.TryGetValue("BinColor" + i, out object color)
                    && Xamarin.Forms.Application.Current.Resources.TryGetValue("BinText" + i, out object text))
                {
                    // Two bins with the same text make Add throw, as does a negative text equal to
                    // a bin text.
                    binColorDictionary.Add((string)text, (Color)color);
                }
            }

            // Read BinColorNegative and BinTextNegative and add to dictionary
            if (SOLTENOR.PluginFramework.SOLTENORApplicationCore.Application.Resources.TryGetValue("BinColorNegative", out negativeColor)
                && Xamarin.Forms.Application.Current.Resources.TryGetValue("BinTextNegative", out object negativeText))
            {
                binColorDictionary.Add((string)negativeText, (Color)negativeColor);
            }

            // Read the color for an invalid interpretation as default
            SOLTENOR.PluginFramework.SOLTENORApplicationCore.Application.Resources.TryGetValue("BinColorInvalid", out defaultColor);
            // If BinColorInvalid is absent, defaultColor is null and this unboxing throws, even
            // when the interpretation would match.
            returnColor = (Color)defaultColor;

            // Update the return value to the value whatever the interpretation is 
            // If not found, return the default value
            if (binColorDictionary.TryGetValue(interpretationValue, out Color foundColor))
            {
                // Matching is exact and case-sensitive, so "positive" does not match a bin text of
                // "Positive".
                returnColor = foundColor;
            }
           
            return returnColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
