/*
 * Maps a classification string to a colour: "Positive" to red, "Invalid" to grey, "abnormal" to
 * yellow, and "Negative" or "normal" to white. Any other string, a null value or a non-string
 * value gives grey.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dory.Core
{
    public class InterpretationToColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color red = Color.FromHex("ff3333");
            Color green = Color.FromHex("66cc66");
            Color grey = Color.FromHex("d9d9d9");

            if (value is string interpretation)
            {
                try
                {
                    // Labels are compared case-sensitively, so "positive" or "Normal" miss their
                    // cases and fall to the grey default.
                    switch (interpretation)
                    {
                        case "Positive":
                            return red;
                        case "Negative":
                            return Color.White;
                        case "Invalid":
                            return grey;
                        case "abnormal":
                            return Color.Yellow;
                        case "normal":
                            return Color.White;
                        default:
                            return grey;
                    }
                }
                catch (Exception)
                {
                    return grey;
                }

            }
            // Reached when the value is null or not a string.
            return grey;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
