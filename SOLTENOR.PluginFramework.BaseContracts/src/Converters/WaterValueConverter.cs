/*
 * Formats an integer value as the parameter text, a space, the number and a degree sign, or as an
 * empty string when the value is zero.
 */
using System;


using System.Globalization;


using Xamarin.Forms;



namespace SOLTENOR.PluginFramework.BaseContracts

{
    public class WaterValueConverter : IValueConverter

    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)

        {

            var leftOrRight = (string)parameter;

            // For parameter "Left" and value 12 the result is "Left 12°"; a null value throws
            // NullReferenceException here, before the zero check.
            var val = value.ToString();

            if ((int)value == 0)

            {

                return string.Empty;

            }

            else

                return leftOrRight + " " + val + "°";

        }



        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)

        {

            throw new NotImplementedException();

        }

    }

}
