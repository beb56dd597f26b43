/*
 * Reports whether a bound field has content: null and empty strings give false, and any other
 * string gives true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class FieldAvaiableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // A non-string value fails the cast, and the caught exception falls through to true,
            // so a boxed 0 counts as available.
            try
            {
                if (string.IsNullOrEmpty((string)value))
                {
                    return false;
                }
            }
            catch (InvalidCastException)
            {
                //ignored
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
