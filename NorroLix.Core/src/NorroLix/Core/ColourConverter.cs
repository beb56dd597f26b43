/*
 * Converts a hex colour string from the binding into a Color, substituting a fixed fallback when
 * parsing throws and remapping two specific colours afterwards.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorroLix.Core
{
    public class ColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string source = (string)value;
            Color background;

            try
            {
                 background = Color.FromHex(source);
            }
            catch (Exception)
            {
                // Any exception from FromHex selects this fallback, and the remaps below still
                // apply to it.
                background = Color.FromHex("#6AA942");
            }

            if (background == Color.FromHex("#C0493B"))
            {
                background = Color.Red;
            }
            // Pure black is replaced with a fixed colour.
            if (background == Color.FromHex("#000000"))
            {
                background = Color.FromHex("#51B5E0");
            }

            return background;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
