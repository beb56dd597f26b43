/*
 * Reads the public property named by the converter parameter from a bound object of type T,
 * looking it up through GetRuntimeProperty on each call.
 */
using System;
using System.Reflection;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class ReflectedPropertyConverter<T> : IValueConverter where T : class
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var propertyName = (string)parameter;
            var instance = (T)value;
            object output;
            // An unknown property name yields null here, so the next line throws
            // NullReferenceException.
            var property = typeof(T).GetRuntimeProperty(propertyName);
            output = property.GetValue(value);
            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
