/*
 * Draws a box view clipped to a rounded rectangle. OnElementChanged converts the element's
 * UpperCornerRadius from dp to pixels. OnSizeChanged rebuilds the clip path for the view bounds,
 * and Draw clips all base drawing to that path. All four corners use the same radius.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;
using Android.Util;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomBoxViewRenderer : BoxRenderer
    {
		float _cornerRadius;
		/// <summary>
		/// Bounds and path are rebuilt by OnSizeChanged. Draw relies on _path having been built
		/// there first.
		/// </summary>
		RectF _bounds;
		Path _path;

		public CustomBoxViewRenderer(Context context) : base(context)
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
		{
			base.OnElementChanged(e);

			if (Element == null) return;

			var boxView = (CustomBoxView)Element;
			// dp to pixels; for example, a radius of 8 on a density-2 display gives 16 px.
			_cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)boxView.UpperCornerRadius, Context.Resources.DisplayMetrics);
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);

			// With an unchanged size the previous _bounds are reused, but the path is still
			// rebuilt with the current radius.
			if (w != oldw || h != oldh)
				_bounds = new RectF(0, 0, w, h);

			_path = new Path();
			_path.Reset();
			_path.AddRoundRect(_bounds, _cornerRadius, _cornerRadius, Path.Direction.Cw);
			_path.Close();
		}

		public override void Draw(Canvas canvas)
		{
			canvas.Save();
			// Everything the base renderer draws is clipped, including the background colour.
			canvas.ClipPath(_path);
			base.Draw(canvas);
			canvas.Restore();
		}
	}
}
