/*
 * Extends BoxView with bindable StrokeColor and StrokeWidth properties, while the fill comes from
 * BoxView's own Color.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>A circle filled with Color and outlined with StrokeColor, StrokeWidth wide.</summary>
    public class ShapeView : BoxView
    {
        /// <summary>
        /// With the Color.Default default, a new ShapeView carries no stroke colour until one is
        /// set.
        /// </summary>
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ShapeView), Color.Default);
        /// <summary>
        /// The default is 0.0 rather than 0, because it must be a double to match the property
        /// type.
        /// </summary>
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(ShapeView), 0.0);

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public double StrokeWidth
        {
            get { return (double)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }
    }
}
