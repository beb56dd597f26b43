using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>The earlier custom button, drawn by the old renderer: font array and gradient colours.</summary>
    public class SOLTENORCustomButtonOld : Button
    {
        public static readonly BindableProperty CustomFontProperty = BindableProperty.Create(nameof(CustomFontStyle), typeof(string[]), typeof(SOLTENORCustomButtonOld), null);
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(SOLTENORCustomButtonOld), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(SOLTENORCustomButtonOld), Color.Default);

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
