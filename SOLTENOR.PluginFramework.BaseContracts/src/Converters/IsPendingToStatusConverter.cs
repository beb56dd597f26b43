/*
 * Chooses a resource style for a result history entry: the pending style when the bound flag is
 * true, and the uploaded style otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class IsPendingToStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // A null or non-bool value throws on unboxing; the resource proxy is resolved again on
            // every call.
            var isPending = (bool)value;
            if (isPending)
                return resourceProxy.GetResource<Style>("ResultHistoryPluginIsPendingStyle");

            return resourceProxy.GetResource<Style>("ResultHistoryPluginUploaded");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
