// Stand-in for Mono.Android's Android.Widget: the native controls behind the Xamarin.Forms renderers (text views,
// edit texts, buttons, progress bars and seek bars), keeping the state the renderers set.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; }

        public int CompoundDrawablePadding { get; set; }

        internal Color TextColor { get; private set; }

        internal Color HintTextColor { get; private set; }

        internal int MaxLines { get; private set; } = int.MaxValue;

        internal float TextSize { get; private set; } = 14f;

        internal Drawable[] CompoundDrawables { get; } = new Drawable[4];

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        public void SetHintTextColor(Color color)
        {
            HintTextColor = color;
        }

        public void SetSingleLine(bool singleLine)
        {
            MaxLines = singleLine ? 1 : int.MaxValue;
        }

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        }

        /// <summary>
        /// This stub only stores the four drawables, while Android also sets each one's bounds to
        /// its intrinsic size.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables[0] = left;
            CompoundDrawables[1] = top;
            CompoundDrawables[2] = right;
            CompoundDrawables[3] = bottom;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Background = new ResourceDrawable("edit_text_material");
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        /// <summary>
        /// The attributes and style attribute are ignored in this stub, while Android styles the
        /// bar from them.
        /// </summary>
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        /// <summary>
        /// Any value is kept in this stub, while Android clamps progress to the bar's range.
        /// </summary>
        public int Progress { get; set; }

        public Drawable ProgressDrawable { get; private set; } = new ResourceDrawable("progress_horizontal_material");

        public Drawable IndeterminateDrawable { get; } = new ResourceDrawable("progress_indeterminate_horizontal_material");

        public float ScaleY { get; set; } = 1;

        public void SetProgressDrawableTiled(Drawable d)
        {
            ProgressDrawable = d;
        }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context, null, 0)
        {
        }

        internal Drawable Thumb { get; private set; }

        public void SetThumb(Drawable thumb)
        {
            Thumb = thumb;
        }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }
}
