// Stand-in for Mono.Android's Android.Graphics.Drawables: the drawables the renderers build and hand to their
// controls, keeping what they were made of.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public enum GradientType
    {
        LinearGradient = 0
    }

    public enum ShapeType
    {
        Rectangle = 0
    }

    public abstract class Drawable : Java.Lang.Object
    {
        internal Color? FilterColor { get; private set; }

        internal PorterDuff.Mode FilterMode { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }

        public virtual Drawable Mutate()
        {
            return this;
        }

        /// <summary>
        /// The base class always hands back a constant state here, while Android's base Drawable
        /// returns null unless a subclass supplies one.
        /// </summary>
        public ConstantState GetConstantState()
        {
            return new ConstantState(this);
        }

        internal abstract Drawable Copy();

        public sealed class ConstantState : Java.Lang.Object
        {
            private readonly Drawable _source;

            internal ConstantState(Drawable source)
            {
                _source = source;
            }

            public Drawable NewDrawable()
            {
                return _source.Copy();
            }
        }
    }

    /// <summary>A drawable resource, known by its name.</summary>
    internal sealed class ResourceDrawable : Drawable
    {
        internal ResourceDrawable(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        internal override Drawable Copy()
        {
            return new ResourceDrawable(Name);
        }
    }

    internal sealed class ColorDrawable : Drawable
    {
        internal ColorDrawable(Color color)
        {
            Color = color;
        }

        internal Color Color { get; }

        internal override Drawable Copy()
        {
            return new ColorDrawable(Color);
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            // The resources are ignored; Android's BitmapDrawable takes its target density from
            // them.
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        internal override Drawable Copy()
        {
            return new BitmapDrawable(null, Bitmap);
        }
    }

    public class PaintDrawable : Drawable
    {
        public PaintDrawable(Color color)
        {
            Color = color;
        }

        internal Color Color { get; }

        internal float CornerRadius { get; private set; }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        internal override Drawable Copy()
        {
            var copy = new PaintDrawable(Color);
            copy.SetCornerRadius(CornerRadius);
            return copy;
        }
    }

    public class RippleDrawable : Drawable
    {
        public RippleDrawable(ColorStateList color, Drawable content, Drawable mask)
        {
            Color = color;
            Content = content;
            Mask = mask;
        }

        internal ColorStateList Color { get; }

        internal Drawable Content { get; }

        internal Drawable Mask { get; }

        internal override Drawable Copy()
        {
            return new RippleDrawable(Color, Content?.Copy(), Mask?.Copy());
        }
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation
        {
            TopBottom = 0,
            LeftRight = 6
        }

        public GradientDrawable(Orientation orientation, int[] colors)
        {
            GradientOrientation = orientation;
            Colors = (int[])colors.Clone();
        }

        internal Orientation GradientOrientation { get; }

        internal int[] Colors { get; }

        internal GradientType Type { get; private set; }

        internal ShapeType Shape { get; private set; }

        internal float CornerRadius { get; private set; }

        internal int StrokeWidth { get; private set; }

        internal Color StrokeColor { get; private set; }

        public void SetGradientType(GradientType gradient)
        {
            Type = gradient;
        }

        public void SetShape(ShapeType shape)
        {
            Shape = shape;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        internal override Drawable Copy()
        {
            var copy = new GradientDrawable(GradientOrientation, Colors);
            copy.SetGradientType(Type);
            copy.SetShape(Shape);
            copy.SetCornerRadius(CornerRadius);
            copy.SetStroke(StrokeWidth, StrokeColor);
            return copy;
        }
    }
}
