/*
 * Turns a loading flag into an overlay colour: true gives black and false gives transparent.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dory.Core
{
    public class LoadingToColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-bool binding value throws instead of
            // defaulting.
            var Isloading = (bool) value;
            if (Isloading == false)
            {
                return Color.Transparent;
            }
            return Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
