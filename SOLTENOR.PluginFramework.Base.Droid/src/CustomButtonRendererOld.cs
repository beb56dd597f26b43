using Android.Content;
using Android.Graphics;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Button renderer that applies a custom font and paints a left-to-right gradient between
    /// StartColor and EndColor.
    /// </summary>
    public class CustomButtonRendererOld : ButtonRenderer
    {
        Context context;

        ILoggerService _logger;
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());

        public CustomButtonRendererOld(Context context) : base(context) { this.context = context; }

        Xamarin.Forms.Color StartColor { get; set; }

        Xamarin.Forms.Color EndColor { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {

            base.OnElementChanged(e);

            var args = e.NewElement as SOLTENORCustomButtonOld;
            if (args == null)
                return;

            // CustomFontStyle holds the file name and extension under "Fonts/"; if the font fails
            // to load, this is logged and the default font is kept.
            if (args.CustomFontStyle != null)
            {
                TextView nativeButton = Control;

                try
                {
                    Typeface newFont = Typeface.CreateFromAsset(context.Assets, "Fonts/" + args.CustomFontStyle[0] + args.CustomFontStyle[1]);
                    nativeButton.Typeface = newFont;
                }
                catch (System.Exception e1)
                {
                    Logger.Print("Could not get typeface because " + e1.Message);
                }
            }

            try
            {
                StartColor = args.StartColor;
                EndColor = args.EndColor;
            }
            catch (System.Exception)
            {
            }
        }

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {

            // Color.Default on either end means no gradient is set, so neither the gradient nor the
            // background drawable is applied.
            if (StartColor != Xamarin.Forms.Color.Default && EndColor != Xamarin.Forms.Color.Default)
            {
                // The gradient spans the full width horizontally, and Mirror tiling repeats it
                // reflected past the edges.
                Android.Graphics.LinearGradient lgrad = new Android.Graphics.LinearGradient(
                    0, 0, Width, 0,
                    StartColor.ToAndroid(),
                    EndColor.ToAndroid(),
                    Android.Graphics.Shader.TileMode.Mirror);

                Android.Graphics.Paint paint = new Android.Graphics.Paint
                {
                    Dither = true
                };
                paint.SetShader(lgrad);

                canvas.DrawPaint(paint);

                UpdateGradientBackground();
            }

            base.DispatchDraw(canvas);
        }

        private void UpdateGradientBackground()
        {
            // Applies only when the element is a SOLTENORCustomButton; corner radius and border
            // come from that element.
            if (Element is SOLTENORCustomButton args)
            {
                int[] htmlColors = { args.StartColor.ToAndroid(), args.EndColor.ToAndroid() };
                var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable(Android.Graphics.Drawables.GradientDrawable.Orientation.LeftRight, htmlColors);
                gradientDrawable.SetGradientType(Android.Graphics.Drawables.GradientType.LinearGradient);
                gradientDrawable.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
                gradientDrawable.SetCornerRadius(args.CornerRadius);
                gradientDrawable.SetStroke((int)args.BorderWidth, args.BorderColor.ToAndroid());
                Control.Background = gradientDrawable;
            }
        }
    }
}
