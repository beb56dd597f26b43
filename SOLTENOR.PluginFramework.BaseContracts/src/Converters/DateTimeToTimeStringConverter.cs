/*
 * Formats a DateTime as local time-of-day text, using the "DateTimeToTimeStringFormat" resource or
 * "HH:mm:ss" when that resource is null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class DateTimeToTimeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime selectedTimeValue = (DateTime)value;

            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            var formatString = resourceProxy.GetResource<string>("DateTimeToTimeStringFormat");

            if (formatString != null)
            {
                // ToLocalTime treats a value of Unspecified kind as UTC, and ToString uses the
                // current culture rather than the culture argument.
                return selectedTimeValue.ToLocalTime().ToString(formatString);
            }
            return selectedTimeValue.ToLocalTime().ToString("HH:mm:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
