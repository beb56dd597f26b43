using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Graphics;
using SOLTENOR.PluginFramework.Base;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class ShapeRenderer : BoxRenderer
    {
        public ShapeRenderer(Context context) : base(context)
        {            
            // Without clearing will-not-draw, Android can skip drawing this view and Draw below
            // would not render.
            SetWillNotDraw(false);          
        }

        public override void Draw(Android.Graphics.Canvas canvas)
        {
            var shape = (ShapeView)Element;
            var rect = new Android.Graphics.Rect();
            GetDrawingRect(rect);
            // Inset shrinks the drawing rect by the stroke width on each side. A 100 px wide view
            // with stroke 4 gives width 92 and radius 46, and the stroke reaches 48, inside the
            // bounds.
            rect.Inset((int)shape.StrokeWidth, (int)shape.StrokeWidth);
            // The fill is drawn first and the same paint is then reused for the outline on top.
            // The radius uses width only, so height is ignored.
            Paint paint = new Paint { Color = shape.Color.ToAndroid(), AntiAlias = true };
            canvas.DrawCircle(rect.ExactCenterX(), rect.ExactCenterY(), rect.Width() / 2f, paint);
            paint.Color = shape.StrokeColor.ToAndroid();
            paint.StrokeWidth = (float)shape.StrokeWidth;
            paint.SetStyle(Paint.Style.Stroke); 
            canvas.DrawCircle(rect.ExactCenterX(), rect.ExactCenterY(), rect.Width() / 2f, paint);
        }               
    }
}
