// The Java class com.jalmetix.distancetransform.DistanceTransformOp that DistTransformOp binds through JNI. It does
// not ship (nor its RenderScript kernels); this managed class plays it: a two-pass 3-4 chamfer distance transform,
// 0 on an edge pixel and 3 per straight / 4 per diagonal step away from the nearest one (so dist / 3 is about the
// distance in pixels, as PointModelFitterBase.DetermineEdges reads it).
using System;
using Android.Renderscripts;
using Android.Runtime;
using Java.Nio;

namespace Com.Jalmetix.Distancetransform
{
    [JavaClass("com/jalmetix/distancetransform/DistanceTransformOp")]
    public class DistanceTransformOp
    {
        private readonly int _w;
        private readonly int _h;
        private readonly IntBuffer _distMap;

        public DistanceTransformOp(RenderScript rs, int w, int h)
        {
            _w = w;
            _h = h;
            _distMap = ByteBuffer.AllocateDirect(w * h * sizeof(int)).Order(ByteOrder.NativeOrder()).AsIntBuffer();
        }

        /// <summary>edges holds a non-zero value on each edge pixel.</summary>
        public void distanceTransform(IntBuffer edges)
        {
            const int far = int.MaxValue / 2;
            var d = new int[_w * _h];
            for (int i = 0; i < d.Length; i++)
            {
                d[i] = edges.Get(i) != 0 ? 0 : far;
            }

            for (int y = 0; y < _h; y++)
            {
                for (int x = 0; x < _w; x++)
                {
                    int i = y * _w + x;
                    if (x > 0) d[i] = Math.Min(d[i], d[i - 1] + 3);
                    if (y > 0) d[i] = Math.Min(d[i], d[i - _w] + 3);
                    if (x > 0 && y > 0) d[i] = Math.Min(d[i], d[i - _w - 1] + 4);
                    if (x < _w - 1 && y > 0) d[i] = Math.Min(d[i], d[i - _w + 1] + 4);
                }
            }

            for (int y = _h - 1; y >= 0; y--)
            {
                for (int x = _w - 1; x >= 0; x--)
                {
                    int i = y * _w + x;
                    if (x < _w - 1) d[i] = Math.Min(d[i], d[i + 1] + 3);
                    if (y < _h - 1) d[i] = Math.Min(d[i], d[i + _w] + 3);
                    if (x < _w - 1 && y < _h - 1) d[i] = Math.Min(d[i], d[i + _w + 1] + 4);
                    if (x > 0 && y < _h - 1) d[i] = Math.Min(d[i], d[i + _w - 1] + 4);
                }
            }

            for (int i = 0; i < d.Length; i++)
            {
                _distMap.Put(i, d[i]);
            }
        }

        public IntBuffer getDistMapBuffer()
        {
            return _distMap;
        }
    }
}
