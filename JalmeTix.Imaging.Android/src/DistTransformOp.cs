/*
 * Wraps a Java distance-transform class through JNI so managed code can drive it. The constructor
 * creates the Java object. DistanceTransform passes an edge IntBuffer to that object, and
 * GetDistTransformBuffer returns its result buffer. The class reference is looked up once, when
 * the type is first used. Both instance methods call through the handle set in the constructor.
 */
using System;

using Android.Renderscripts;
using Android.Runtime;
using Java.Lang;
using Java.Nio;

namespace JalmeTix.Imaging.Android
{
    [Register("com/jalmetix/distancetransform/DistanceTransformOp", DoNotGenerateAcw = true)]
    public class DistTransformOp : Java.Lang.Object
    {
        [Register(".ctor", "(Landroid/renderscript/RenderScript;II)V", "")]
        public DistTransformOp(RenderScript rs, int w, int h)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Returns early when a handle is already attached, so a second Java object is not
            // created.
            if (Handle != IntPtr.Zero)
                return;

            if (GetType() != typeof(RsImageOp))
            {
                // Creates the object from the runtime type, using the same (RenderScript, int,
                // int) signature, and takes ownership of the local reference.
                SetHandle(
                    JNIEnv.CreateInstance(GetType(), "(Landroid/renderscript/RenderScript;II)V", new JValue(rs), new JValue(w), new JValue(h)), JniHandleOwnership.TransferLocalRef);
                return;
            }

            if (id_ctor == IntPtr.Zero)
                id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "(Landroid/renderscript/RenderScript;II)V");
            SetHandle(
                JNIEnv.NewObject(class_ref, id_ctor, new JValue(rs), new JValue(w), new JValue(h)), JniHandleOwnership.TransferLocalRef);
        }

        public void DistanceTransform(IntBuffer edgeBuffer)
        {
            // The method ID is looked up on every call rather than cached like id_ctor.
            IntPtr method = JNIEnv.GetMethodID(class_ref, "distanceTransform", "(Ljava/nio/IntBuffer;)V");
            JNIEnv.CallVoidMethod(Handle, method, new JValue(edgeBuffer));
        }

        public IntBuffer GetDistTransformBuffer()
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "getDistMapBuffer", "()Ljava/nio/IntBuffer;");
            // The wrapper takes ownership of the returned local reference.
            return Java.Lang.Object.GetObject<IntBuffer>(JNIEnv.CallObjectMethod(Handle, method), JniHandleOwnership.TransferLocalRef);
        }

        static IntPtr id_ctor;
        static IntPtr class_ref = JNIEnv.FindClass("com/jalmetix/distancetransform/DistanceTransformOp");
    }
}
