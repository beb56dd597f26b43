/*
 * Builds the overall result text for a list of interpretations. It finds the first classification
 * that is not "Negative" and looks up that classification's "_OVERALL" text key through the
 * language provider.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Dory.Core
{
    public class OverallResultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var interpretationList = (IList)value;

            string overallClassification = "Negative";

            // For Negative, Invalid, Positive the loop stops at Invalid; an empty or all-negative
            // list keeps the key "Negative_OVERALL".
            foreach (LateralFlowInterpretation interpretation in interpretationList)
            {
                if (interpretation.Classification != overallClassification)
                {
                    overallClassification = interpretation.Classification;
                    break;
                }
            }

            var language = Soltenor.Resolve<ILanguageProvider>();
            // A null classification interpolates as empty, giving the key "_OVERALL".
            var text = language.GetText($"{overallClassification}_OVERALL");

            return text;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
