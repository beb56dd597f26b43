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
            var innerRect = new Android.Graphics.Rect();
            GetDrawingRect(innerRect);
            // outerRect refers to the same Rect as innerRect, so Inset shrinks both. A 100 px wide
            // view with stroke 4 gives width 92 and radius 46, and the stroke reaches 48, inside
            // the bounds.
            var outerRect = innerRect;
            outerRect.Inset((int)shape.StrokeWidth, (int)shape.StrokeWidth);
            // The fill is drawn first and the same paint is then reused for the outline on top.
            // The radius uses width only, so height is ignored.
            Paint p = new Paint { Color = shape.Color.ToAndroid(), AntiAlias = true };
            canvas.DrawCircle(outerRect.ExactCenterX(), outerRect.ExactCenterY(), outerRect.Width() / 2f, p);
            p.Color = shape.StrokeColor.ToAndroid();
            p.StrokeWidth = (float)shape.StrokeWidth;
            p.SetStyle(Paint.Style.Stroke); 
            canvas.DrawCircle(outerRect.ExactCenterX(), outerRect.ExactCenterY(), outerRect.Width() / 2f, p);
        }               
    }
}
