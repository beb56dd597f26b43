// Stand-in for Mono.Android's camera preview surface and its holder (Android.Views), the frame layout that holds it,
// the preview pixel format names and the alert dialog builder, as SOLTENOR.Plugin.DALREBEXDetector.Droid and SOLTENOR.Plugin.GartaRen.Droid use them. There is no screen: the
// holder tells its callbacks that the surface exists once the view is laid out, and that it is destroyed when the
// view leaves the window; the dialog prints its title and message.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public enum SurfaceType
    {
        Normal = 0,
        PushBuffers = 3
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceCreated(ISurfaceHolder holder);

        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);

        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);

        void SetType(SurfaceType type);
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
            Holder = new SurfaceHolder();
        }

        public SurfaceView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(null)
        {
            Holder = new SurfaceHolder();
        }

        public ISurfaceHolder Holder { get; }

        public void Invalidate()
        {
            OnDraw(new Android.Graphics.Canvas());
        }

        public void PostInvalidate()
        {
            Invalidate();
        }

        protected virtual void OnDraw(Android.Graphics.Canvas canvas)
        {
        }

        /// <summary>As on Android, the surface goes with the view: its holder's callbacks hear it is destroyed.</summary>
        protected internal override void OnDetachedFromWindow()
        {
            ((SurfaceHolder)Holder).Destroy();
        }

        private sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            private readonly List<ISurfaceHolderCallback> _callbacks = new List<ISurfaceHolderCallback>();
            private bool _created;
            private bool _destroyed;

            /// <summary>The surface comes up after the view is laid out: on the main thread's next turn.</summary>
            public void AddCallback(ISurfaceHolderCallback callback)
            {
                _callbacks.Add(callback);
                Android.App.ActivityHost.OnMainThread(() =>
                {
                    if (_destroyed)
                    {
                        return;
                    }

                    _created = true;
                    callback.SurfaceCreated(this);
                    callback.SurfaceChanged(this, Android.Graphics.Format.Rgb565, 640, 480);
                });
            }

            public void SetType(SurfaceType type)
            {
            }

            /// <summary>A view that leaves before it was laid out never gets its surface.</summary>
            internal void Destroy()
            {
                _destroyed = true;
                if (!_created)
                {
                    return;
                }

                _created = false;
                foreach (ISurfaceHolderCallback callback in _callbacks)
                {
                    callback.SurfaceDestroyed(this);
                }
            }
        }
    }
}

namespace Android.Graphics
{
    public enum Format
    {
        Rgb565 = 4,
        Nv21 = 17
    }
}

namespace Android.Widget
{
    public class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public LayoutParams LayoutParameters { get; set; }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }
}

namespace Android.App
{
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class AlertDialog : Java.Lang.Object
    {
        private readonly string _title;
        private readonly string _message;

        private AlertDialog(string title, string message)
        {
            _title = title;
            _message = message;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private string _title;
            private string _message;
            private EventHandler<DialogClickEventArgs> _positive;

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _positive = handler;
                return this;
            }

            public AlertDialog Show()
            {
                Console.WriteLine("[dialog] " + _title + ": " + _message);
                return new AlertDialog(_title, _message);
            }
        }
    }
}
