/*
 * Decodes a base64 string from the binding into an ImageSource backed by the decoded bytes,
 * passing null through.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class Base64ToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string image64 = (string)value;

            if(image64 == null)
            {
                return null;
            }

            // Invalid base64 throws FormatException; the factory wraps the same bytes in a new
            // MemoryStream on each call, so the image can load more than once.
            var imageAsBytes = System.Convert.FromBase64String(image64);
            return ImageSource.FromStream(()=>new MemoryStream(imageAsBytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
