/*
 * Reports whether a bound list of lateral flow interpretations holds any item classified exactly
 * "Invalid". It returns true at the first match and false otherwise, including for an empty list.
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
    public class InterpretationIsInvalid: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var interpretationList = (IList)value;

            string Invalid = "Invalid";

            foreach (var item in interpretationList)
            {
                // Each item is cast, so a list holding anything other than
                // LateralFlowInterpretation throws InvalidCastException.
                var interpretation = (LateralFlowInterpretation)item;
                if (interpretation.Classification == Invalid)
                {
                    return true;
                }
            }

            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
