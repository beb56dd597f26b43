/*
 * Formats a DateTime as local date text. The format comes from the converter parameter, then the
 * "DateTimeToDateFormat" resource, then "yyyy MM dd".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class DateTimeToDateStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime selectedDateValue = (DateTime)value;

            var formatString = parameter != null ? (string)parameter : Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("DateTimeToDateFormat");

            if (formatString != null)
            {
                // ToLocalTime treats a value of Unspecified kind as UTC, and ToString uses the
                // current culture rather than the culture argument.
                return selectedDateValue.ToLocalTime().ToString(formatString);
            }
            return selectedDateValue.ToLocalTime().ToString("yyyy MM dd");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
