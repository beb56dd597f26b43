/*
 * Inverts the bound saved flag, so notes are available only while the item is unsaved; a null
 * value throws on unboxing.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class SavedStatusToNotesAvailability : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isSaved = (bool)value;


            return !isSaved;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
