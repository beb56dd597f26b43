/*
 * Progress bar with a bindable ProgressColor that binds two-way and defaults to red.
 */
using Xamarin.Forms;

namespace NorroLix.Core
{
    public class SOLTENORCustomProgressBar : ProgressBar
    {
        public SOLTENORCustomProgressBar()
        {
        }
        /// <summary>
        /// This generic BindableProperty.Create overload gets the property name from the p =&gt;
        /// p.ProgressColor expression.
        /// </summary>
        public static readonly BindableProperty ProgressColorProperty =
            BindableProperty.Create<SOLTENORCustomProgressBar, Color>(
                p => p.ProgressColor,
                Color.Red,
                BindingMode.TwoWay);

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }
    }
}
