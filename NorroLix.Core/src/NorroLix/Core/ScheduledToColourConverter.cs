/*
 * Colours a scheduled date string green when it is today or later, and a warning colour when it is
 * in the past.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorroLix.Core
{
    public class ScheduledToColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // An unparsable string leaves DateTime.MinValue, which counts as past; because the
            // today check runs first, earlier times today stay green.
            DateTime.TryParse((string)value, out var date);

            if (date.Date == DateTime.Today)
            {
                return Color.Green;
            }

            if (date < DateTime.Now)
            {
                return Color.FromHex("#ff1a1a");
            }

            return Color.Green;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
