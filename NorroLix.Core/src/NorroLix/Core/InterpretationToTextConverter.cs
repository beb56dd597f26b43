/*
 * Turns a raw reading string into a label. Null gives an empty string, "Invalid" passes through, a
 * whole number above zero gives "Positive", and anything else gives "Negative".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorroLix.Core
{
    public class InterpretationToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = (string)value;
            if (value == null)
            {
                return "";
            }

            if (source == "Invalid")
            {
                return source;
            }


            // A failed parse leaves result at 0, so "abc" or "1.5" reads as "Negative", as do "0"
            // and "-3".
            int.TryParse(source, out var result);

            if (result > 0)
            {
                return "Positive";
            }

            return "Negative";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
