using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Button with a font array (file name, extension) and a left-to-right gradient from
    /// StartColor to EndColor; the gradient is drawn only when neither colour is Color.Default.
    /// </summary>
    public class SOLTENORCustomButton : Button
    {
        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create(nameof(CustomFontStyle), typeof(string[]), typeof(SOLTENORCustomButton), null);
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(SOLTENORCustomButton), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(SOLTENORCustomButton), Color.Default);

        public string[] CustomFontStyle
        {
            get { return (string[])GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }
    }
}
