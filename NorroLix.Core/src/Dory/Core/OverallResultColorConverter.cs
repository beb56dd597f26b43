/*
 * Picks a colour for the overall result of a list of interpretations: the BindableColour of the
 * first item not classified "Negative", else that of the last item, else white for an empty list.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Dory.Core
{
    public class OverallResultColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var interpretationList = (IList)value;

            string overallClassification = "Negative";

            var colour = Color.White;
            foreach (LateralFlowInterpretation interpretation in interpretationList)
            {
                // The colour is taken before the check, so the break keeps the first non-negative
                // item's colour; for Negative, Positive, Invalid the Positive item's colour is
                // returned.
                colour = interpretation.BindableColour;
                if (interpretation.Classification != overallClassification)
                {
                    overallClassification = interpretation.Classification;
                    break;
                }
            }

            return colour;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
