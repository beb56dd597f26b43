// Stand-in for Mono.Android's Android.Hardware.Camera (API 1) as SOLTENOR.Plugin.DALREBEXCameraInformation.Droid and SOLTENOR.Plugin.GartaRen.Droid use it. There is no camera here: the
// preview frames are the image file named by Camera.FrameFile (the host sets it from the text screen's "camera FILE";
// else the environment variable NORROLIX_CAMERA_FILE), decoded, scaled to the preview size and turned into NV21.
// As on Android, the preview and auto-focus callbacks run on the app's main thread, one at a time.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Graphics;
using Android.Views;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        private readonly Parameters _parameters = new Parameters();
        private IPreviewCallback _previewCallback;
        private Timer _timer;
        private int _framePosted;

        private Camera()
        {
        }

        /// <summary>The image file the preview shows; null reads NORROLIX_CAMERA_FILE.</summary>
        public static string FrameFile { get; set; }

        public interface IAutoFocusCallback
        {
            void OnAutoFocus(bool success, Camera camera);
        }

        public interface IPreviewCallback
        {
            void OnPreviewFrame(byte[] data, Camera camera);
        }

        public class CameraInfo : Java.Lang.Object
        {
            public int Orientation { get; set; } = 90;
        }

        public class Size : Java.Lang.Object
        {
            internal Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class Parameters : Java.Lang.Object
        {
            internal Size PreviewSize { get; private set; } = new Size(640, 480);

            public string FocusMode { get; set; } = "auto";

            public string FlashMode { get; set; } = "off";

            public IList<string> SupportedFocusModes { get; } = new List<string> { "auto", "continuous-picture", "macro" };

            public IList<string> SupportedFlashModes { get; } = new List<string> { "off", "torch" };

            public IList<Size> SupportedPreviewSizes { get; } = new List<Size> { new Size(320, 240), new Size(640, 480), new Size(1280, 720), new Size(1920, 1080) };

            public void SetPreviewSize(int width, int height)
            {
                PreviewSize = new Size(width, height);
            }
        }

        public static Camera Open()
        {
            return new Camera();
        }

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            cameraInfo.Orientation = 90;
        }

        public Parameters GetParameters()
        {
            return _parameters;
        }

        public void SetParameters(Parameters parameters)
        {
        }

        public void SetPreviewDisplay(ISurfaceHolder holder)
        {
        }

        public void SetDisplayOrientation(int degrees)
        {
        }

        public void SetPreviewCallback(IPreviewCallback cb)
        {
            _previewCallback = cb;
        }

        /// <summary>Delivers a frame to the preview callback about 10 times a second.</summary>
        public void StartPreview()
        {
            _timer?.Dispose();
            _timer = new Timer(_ => DeliverFrame(), null, 100, 100);
        }

        /// <summary>A frame not yet handed to the callback is dropped, as Android drops it.</summary>
        public void StopPreview()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void AutoFocus(IAutoFocusCallback cb)
        {
            Android.App.ActivityHost.OnMainThread(() => cb.OnAutoFocus(true, this));
        }

        public void Release()
        {
            StopPreview();
            _previewCallback = null;
        }

        /// <summary>
        /// Reads a frame on the timer's thread and hands it to the main thread, where the callback set at that
        /// moment gets it; no new frame is read while one waits there.
        /// </summary>
        private void DeliverFrame()
        {
            string file = FrameFile ?? Environment.GetEnvironmentVariable("NORROLIX_CAMERA_FILE");
            if (_previewCallback == null || file == null || Interlocked.Exchange(ref _framePosted, 1) == 1)
            {
                return;
            }

            Bitmap image = BitmapFactory.DecodeFile(file);
            byte[] frame = image == null ? null : ToNv21(image, _parameters.PreviewSize.Width, _parameters.PreviewSize.Height);
            Android.App.ActivityHost.OnMainThread(() =>
            {
                Volatile.Write(ref _framePosted, 0);
                if (_timer != null && frame != null)
                {
                    _previewCallback?.OnPreviewFrame(frame, this);
                }
            });
        }

        /// <summary>The image scaled (nearest) to w x h: the Y plane, then V/U interleaved per 2 x 2 block.</summary>
        private static byte[] ToNv21(Bitmap image, int w, int h)
        {
            Bitmap scaled = Bitmap.CreateScaledBitmap(image, w, h, false);
            var argb = new int[w * h];
            scaled.GetPixels(argb, 0, w, 0, 0, w, h);
            var nv21 = new byte[w * h + 2 * ((w + 1) / 2) * ((h + 1) / 2)];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int p = argb[y * w + x];
                    int r = (p >> 16) & 0xff, g = (p >> 8) & 0xff, b = p & 0xff;
                    nv21[y * w + x] = Clamp(0.299 * r + 0.587 * g + 0.114 * b);
                    if (y % 2 == 0 && x % 2 == 0)
                    {
                        int uv = w * h + (y / 2) * w + x;
                        nv21[uv] = Clamp(0.5 * r - 0.418688 * g - 0.081312 * b + 128);
                        nv21[uv + 1] = Clamp(-0.168736 * r - 0.331264 * g + 0.5 * b + 128);
                    }
                }
            }

            return nv21;
        }

        private static byte Clamp(double v)
        {
            return (byte)Math.Min(255, Math.Max(0, Math.Round(v)));
        }
    }
}
