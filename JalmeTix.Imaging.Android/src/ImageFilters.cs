using System;
using System.Runtime.InteropServices;
using Java.Nio;
using JalmeTix.Imaging.ImageBasics;

namespace JalmeTix.Imaging.Android
{
    /// <summary>
    /// Edge distance map of a frame: Canny edges and gradients from the image op, then the distance transform of the
    /// Java DistanceTransformOp (0 on an edge pixel), read back through direct NIO buffers.
    /// </summary>
    public class ImageFilters
    {
        private readonly RsImageOp _imageOp;
        private readonly DistTransformOp _distTransformOp;
        private int[] _edges;
        private IntBuffer _edgeBuffer;

        public ImageFilters(RsImageOp imageOp, DistTransformOp distTransformOp)
        {
            _imageOp = imageOp;
            _distTransformOp = distTransformOp;
        }

        public void DistanceTransform(EvrimexImageBase img, int threshL, int threshH, int[] distMap, float[] gradX, float[] gradY)
        {
            byte[] luminance = (img as EvrimexImage).LuminanceArray;
            if (_edges == null || _edges.Length != luminance.Length)
            {
                _edges = new int[luminance.Length];
                _edgeBuffer = ByteBuffer.AllocateDirect(luminance.Length * sizeof(int)).Order(ByteOrder.NativeOrder()).AsIntBuffer();
            }

            _imageOp.Canny(luminance, threshL, threshH, _edges, gradX, gradY);
            Marshal.Copy(_edges, 0, _edgeBuffer.GetDirectBufferAddress(), _edges.Length);
            _distTransformOp.DistanceTransform(_edgeBuffer);
            Marshal.Copy(_distTransformOp.GetDistTransformBuffer().GetDirectBufferAddress(), distMap, 0, Math.Min(distMap.Length, _edges.Length));
        }
    }
}
