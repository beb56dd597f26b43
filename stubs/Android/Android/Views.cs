// Stand-in for Mono.Android's Android.Views: the view tree the renderers and activities use (no pixels are drawn:
// the stand-in's screen is the text screen), touch events, the window and its display.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Secure = 0x00002000
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;
        private readonly float _y;

        internal MotionEvent(MotionEventActions action, float x, float y)
        {
            ActionMasked = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions ActionMasked { get; }

        public float GetX()
        {
            return _x;
        }

        public float GetY()
        {
            return _y;
        }
    }

    public sealed class Window : Java.Lang.Object
    {
        internal WindowManagerFlags Flags { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }
    }

    public sealed class Display : Java.Lang.Object
    {
        /// <summary>Copies the stand-in display's metrics.</summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            DisplayMetrics metrics = Android.App.Application.Context.Resources.DisplayMetrics;
            outMetrics.Density = metrics.Density;
            outMetrics.ScaledDensity = metrics.ScaledDensity;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class View : Java.Lang.Object
    {
        private Drawable _background;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => (Context ?? Android.App.Application.Context).Resources;

        public int Id { get; set; }

        /// <summary>The stand-in lays nothing out, so views keep a size of 0.</summary>
        public int Width { get; }

        public int Height { get; }

        public int MeasuredWidth => Width;

        public int MeasuredHeight => Height;

        internal float X { get; private set; }

        public TextAlignment TextAlignment { get; set; }

        public StateListAnimator StateListAnimator { get; set; }

        internal bool WillNotDraw { get; private set; }

        public Drawable Background
        {
            get => _background;
            set => _background = value;
        }

        /// <summary>
        /// This stub never raises this event when a view is detached, while Android does.
        /// </summary>
        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

        public void SetX(float x)
        {
            X = x;
        }

        public void SetWillNotDraw(bool willNotDraw)
        {
            WillNotDraw = willNotDraw;
        }

        public void SetBackground(Drawable background)
        {
            _background = background;
        }

        public void SetBackgroundColor(Color color)
        {
            _background = new ColorDrawable(color);
        }

        /// <summary>
        /// Empty in this stub, while Android recomputes the view's drawable state and passes it to
        /// the background.
        /// </summary>
        public void RefreshDrawableState()
        {
        }

        public void GetDrawingRect(Rect outRect)
        {
            outRect.Set(0, 0, Width, Height);
        }

        /// <summary>
        /// This stub only calls DispatchDraw, while Android first draws the background and calls
        /// OnDraw.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
            DispatchDraw(canvas);
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }


        /// <summary>
        /// Always false in this stub, while Android hands the event to the touch listener and
        /// OnTouchEvent.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnGenericMotionEvent(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        internal virtual View FindById(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>The view has left the window (its parent removed it).</summary>
        protected internal virtual void OnDetachedFromWindow()
        {
        }

        public class ViewDetachedFromWindowEventArgs : EventArgs
        {
            public ViewDetachedFromWindowEventArgs(View detachedView)
            {
                DetachedView = detachedView;
            }

            public View DetachedView { get; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        /// <summary>
        /// There is no parent check here, while Android throws when the child already has a parent.
        /// </summary>
        public void AddView(View child)
        {
            _children.Add(child);
            OnViewAdded(child);
        }

        public virtual void OnViewAdded(View child)
        {
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
        }

        /// <summary>Takes the child out: it and the views it holds leave the window.</summary>
        public void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.OnDetachedFromWindow();
            }
        }

        protected internal override void OnDetachedFromWindow()
        {
            foreach (View child in _children)
            {
                child.OnDetachedFromWindow();
            }
        }

        internal override View FindById(int id)
        {
            View found = base.FindById(id);
            for (int i = 0; found == null && i < _children.Count; i++)
            {
                found = _children[i].FindById(id);
            }

            return found;
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }
    }
}
