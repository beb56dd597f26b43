/*
 * Formats a DateTime as local date and time text, using the "DateTimeToStringFormat" resource or
 * "yyyy MM dd HH:mm:ss" when that resource is null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime selectedDateValue = (DateTime)value;

            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            var formatString = resourceProxy.GetResource<string>("DateTimeToStringFormat");

            if (formatString != null)
            {
                // ToLocalTime treats a value of Unspecified kind as UTC, and ToString uses the
                // current culture rather than the culture argument.
                return selectedDateValue.ToLocalTime().ToString(formatString);
            }
            return selectedDateValue.ToLocalTime().ToString("yyyy MM dd HH:mm:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
