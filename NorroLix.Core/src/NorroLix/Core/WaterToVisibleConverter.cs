/*
 * Shows an element only when the bound integer is zero, returning true for 0 and false for any
 * other value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorroLix.Core
{
    public class WaterToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing to int throws for null or for any other boxed type, such as a long.
            if ((int)value != 0)
            {
                return false;
            }

            return true;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
