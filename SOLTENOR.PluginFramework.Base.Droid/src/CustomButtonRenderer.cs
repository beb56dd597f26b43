/*
 * Renders the custom Forms button on Android with a rounded ripple background, an optional font
 * loaded from the app's Fonts assets, and an optional left-to-right gradient. OnElementChanged
 * builds the ripple background and copies the start and end colours into renderer properties.
 * DispatchDraw reads those properties on every draw and, when both are set, paints the gradient
 * and replaces the control's background.
 */
using System;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(SOLTENORCustomButton), typeof(SOLTENOR.PluginFramework.Base.Droid.CustomButtonRenderer))]
namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        Context context;
        ILoggerService _logger;
        /// <summary>
        /// Resolved on first use and cached, so a renderer whose font always loads never touches
        /// the logger.
        /// </summary>
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        public CustomButtonRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        Xamarin.Forms.Color StartColor { get; set; }
        Xamarin.Forms.Color EndColor { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            var button = e.NewElement as SOLTENORCustomButton;
            // Plain Forms buttons keep the base renderer's look, and none of the custom styling
            // below is applied to them.
            if (button == null)
                return;

            var background = new PaintDrawable(button.BackgroundColor.ToAndroid());
            // The radius is multiplied by four here but used as given in the gradient background.
            // A CornerRadius of 5 therefore gives 20 on the ripple background and 5 on the
            // gradient one.
            background.SetCornerRadius(button.CornerRadius * 4.0f);

            var rippleShader = new RippleDrawable(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.LightGray), background, null);
            Control.SetBackground(rippleShader);
            // Clearing the state list animator removes the default press elevation animation,
            // which leaves the ripple as the only press feedback.
            Control.StateListAnimator = null;

            if (button.CustomFontStyle != null)
            {
                try
                {
                    // The asset path joins the elements at index 0 and 1 of CustomFontStyle after
                    // Fonts/. If loading fails, the message is logged and the control keeps its
                    // current typeface.
                    var typeface = Typeface.CreateFromAsset(context.Assets, $"{@"Fonts/"}{button.CustomFontStyle[0]}{button.CustomFontStyle[1]}");
                    Control.Typeface = typeface;
                }
                catch (Exception ex)
                {
                    Logger.Print("Could not get typeface because " + ex.Message);
                }
            }

            try
            {
                StartColor = button.StartColor;
                EndColor = button.EndColor;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// If both colours are set, paints a gradient over the whole canvas and swaps in a
        /// gradient drawable background before drawing the children.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            if (StartColor != Xamarin.Forms.Color.Default && EndColor != Xamarin.Forms.Color.Default)
            {
                var shader = new LinearGradient(0, 0, Width, 0, StartColor.ToAndroid(), EndColor.ToAndroid(), Shader.TileMode.Mirror);

                var paint = new Paint { Dither = true, };
                paint.SetShader(shader);
                canvas.DrawPaint(paint);

                UpdateGradientBackground();
            }

            base.DispatchDraw(canvas);
        }

        private void UpdateGradientBackground()
        {
            if (Element is SOLTENORCustomButton button)
            {
                var gradient = new int[] { (int)button.StartColor.ToAndroid(), (int)button.EndColor.ToAndroid() };
                var gradientDrawable = new GradientDrawable(GradientDrawable.Orientation.LeftRight, gradient);
                gradientDrawable.SetGradientType(GradientType.LinearGradient);
                gradientDrawable.SetShape(ShapeType.Rectangle);
                gradientDrawable.SetCornerRadius(button.CornerRadius);
                gradientDrawable.SetStroke((int)button.BorderWidth, button.BorderColor.ToAndroid());
                this.Control.Background = gradientDrawable;
            }
        }
    }
}
