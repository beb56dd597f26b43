/*
 * Renders a button with an optional asset font and a horizontal two-colour gradient.
 * OnElementChanged handles only SOLTENORCustomButtonOld elements. It loads the font from the Fonts
 * asset folder, logging on failure, and copies StartColor and EndColor into renderer properties.
 * DispatchDraw paints the gradient across the canvas whenever both colours differ from
 * Color.Default, then replaces the control background with a rounded, stroked gradient drawable.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomButtonRendererOld : ButtonRenderer
    {
        Context context;

        ILoggerService _logger;
        /// <summary>
        /// Resolved on first use, which happens only when a font fails to load.
        /// </summary>
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());

        public CustomButtonRendererOld(Context context) : base(context) { this.context = context; }

        Xamarin.Forms.Color StartColor { get; set; }

        Xamarin.Forms.Color EndColor { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {

            base.OnElementChanged(e);

            var button = e.NewElement as SOLTENORCustomButtonOld;
            if (button == null)
                return;

            if (button.CustomFontStyle != null)
            {
                TextView nativeButton = Control;

                try
                {
                    // The asset path joins the first two style entries; {"Name", ".ttf"} gives
                    // "Fonts/Name.ttf". A missing asset throws and is logged, and the control
                    // keeps its previous typeface.
                    Typeface newFont = Typeface.CreateFromAsset(context.Assets, "Fonts/" + button.CustomFontStyle[0] + button.CustomFontStyle[1]);
                    nativeButton.Typeface = newFont;
                }
                catch (System.Exception e1)
                {
                    Logger.Print("Could not get typeface because " + e1.Message);
                }
            }

            // Any exception while reading the colours is swallowed, leaving both at their previous
            // values.
            try
            {
                StartColor = button.StartColor;
                EndColor = button.EndColor;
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
                // The gradient runs left to right from x 0 to the view width. Mirror tiling
                // reflects it outside that range.
                Android.Graphics.LinearGradient gradient = new Android.Graphics.LinearGradient(
                    0, 0, Width, 0,
                    StartColor.ToAndroid(),
                    EndColor.ToAndroid(),
                    Android.Graphics.Shader.TileMode.Mirror);

                Android.Graphics.Paint paint = new Android.Graphics.Paint
                {
                    Dither = true
                };
                paint.SetShader(gradient);

                // Paints the whole canvas before the base draws the button on top.
                canvas.DrawPaint(paint);

                // Runs on every draw pass while both colours are set, and each time it assigns a
                // new drawable.
                UpdateGradientBackground();
            }

            base.DispatchDraw(canvas);
        }

        private void UpdateGradientBackground()
        {
            // Applies only when the element is a SOLTENORCustomButton; corner radius and border
            // come from that element.
            if (Element is SOLTENORCustomButton button)
            {
                int[] gradientColors = { button.StartColor.ToAndroid(), button.EndColor.ToAndroid() };
                var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable(Android.Graphics.Drawables.GradientDrawable.Orientation.LeftRight, gradientColors);
                gradientDrawable.SetGradientType(Android.Graphics.Drawables.GradientType.LinearGradient);
                gradientDrawable.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
                gradientDrawable.SetCornerRadius(button.CornerRadius);
                // BorderWidth is truncated to whole pixels, so 1.8 becomes 1.
                gradientDrawable.SetStroke((int)button.BorderWidth, button.BorderColor.ToAndroid());
                Control.Background = gradientDrawable;
            }
        }
    }
}
