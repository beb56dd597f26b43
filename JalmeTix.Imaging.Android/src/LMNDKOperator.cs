/*
 * Wraps a Java class reached through JNI and uses it to fit profiles against a profile model.
 * LMNDKOp holds one Java instance and forwards each call by looking up a method by name and JNI
 * descriptor on a class reference resolved once, passing NIO buffers as arguments.
 * ModelFitterAnalyser owns one LMNDKOp and a set of direct buffers in native byte order. Its
 * constructor copies the mask, the weights and the model's binding arrays into those buffers and
 * hands them over in a fixed order: MFAInitiate first, then values, profiles and variances, and
 * linear fit data only in linear mode. FitProfile and InterpolateProfile later reuse the same
 * parameter buffer, copying arrays in before each native call and results back out after it.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Java.Nio;
using JalmeTix.Imaging.Analysis;
using JalmeTix.Imaging.Logging;

namespace JalmeTix.Imaging.Android
{
    /// <summary>
    /// The Register attribute ties this managed type to the Java class path, and DoNotGenerateAcw
    /// means no Java wrapper is generated for it, so the Java class itself must be present for the
    /// lookups below.
    /// </summary>
    [Register("com/jalmetix/lmndk/LMNDK", DoNotGenerateAcw = true)]
    public class LMNDKOp : Java.Lang.Object
    {

        // METHODS

        [Register(".ctor", "()V", "")]
        public LMNDKOp() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The base constructor is given a null handle, so the Java peer is created here; a
            // handle that is already set at this point means the peer exists and nothing more is
            // done.
            if (Handle != IntPtr.Zero)
                return;

            // For a managed subclass, the Java instance is created from that subclass's own type,
            // so the cached constructor ID of this exact class is not used.
            if (GetType() != typeof(LMNDKOp))
            {
                SetHandle(JNIEnv.CreateInstance(GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
                return;
            }
            // The constructor method ID is looked up once and kept in the static field, then
            // reused by every later instance of this exact type.
            if (id_ctor == IntPtr.Zero)
                id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "()V");
            // TransferLocalRef hands the local JNI reference returned by NewObject to this object,
            // which takes ownership of it.
            SetHandle(JNIEnv.NewObject(class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
        }


        public void Initiate(int numParam, DoubleBuffer dataPtsBuffer, int dataOffset, int width, int height, double argChi2)
        {
            // The method ID is resolved on every call by name and descriptor; this descriptor
            // reads int, DoubleBuffer, three ints and a double, returning void, so the six JValue
            // arguments must keep this order and these types.
            IntPtr native_initiateLM = JNIEnv.GetMethodID(class_ref, "initiateLM", "(ILjava/nio/DoubleBuffer;IIID)V");
            JNIEnv.CallVoidMethod(this.Handle, native_initiateLM,
                new JValue(numParam), new JValue(dataPtsBuffer), new JValue(dataOffset),
                new JValue(width), new JValue(height), new JValue(argChi2));
        }

        public void Iterate(IntBuffer distMapBuffer, DoubleBuffer parametersBuffer)
        {
            IntPtr native_iterateLM = JNIEnv.GetMethodID(class_ref, "iterateLM", "(Ljava/nio/IntBuffer;Ljava/nio/DoubleBuffer;)V");
            JNIEnv.CallVoidMethod(this.Handle, native_iterateLM, new JValue(distMapBuffer), new JValue(parametersBuffer));
        }

        public void MFAInitiate(int nProfile, int nParams, FloatBuffer maskBuffer, DoubleBuffer weights, int rowProfModel, int colProfModel, int mode)
        {
            // The descriptor takes two ints, a FloatBuffer, a DoubleBuffer and three ints; the
            // last int carries the mode as its integer value.
            IntPtr native_initiateLM = JNIEnv.GetMethodID(class_ref, "MFAinitiateLM", "(IILjava/nio/FloatBuffer;Ljava/nio/DoubleBuffer;III)V");
            JNIEnv.CallVoidMethod(this.Handle, native_initiateLM,
                new JValue(nProfile), new JValue(nParams),
                new JValue(maskBuffer), new JValue(weights), new JValue(rowProfModel),new JValue(colProfModel),new JValue(mode));
        }
        public void MFASetValues(FloatBuffer modelValues)
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "MFAsetValues", "(Ljava/nio/FloatBuffer;)V");
            JNIEnv.CallVoidMethod(this.Handle, method, new JValue(modelValues));
        }
        public void MFASetProfiles(FloatBuffer modelProfiles)
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "MFAsetProfiles", "(Ljava/nio/FloatBuffer;)V");
            JNIEnv.CallVoidMethod(this.Handle, method, new JValue(modelProfiles));
        }
        public void MFASetVariances(FloatBuffer modelVariances)
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "MFAsetVariances", "(Ljava/nio/FloatBuffer;)V");
            JNIEnv.CallVoidMethod(this.Handle, method, new JValue(modelVariances));
        }
        public void MFASetLinearModeFitData(DoubleBuffer fit0,DoubleBuffer fit1)
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "MFAsetLinearModeFitData", "(Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;)V");
            JNIEnv.CallVoidMethod(this.Handle, method, new JValue(fit0), new JValue(fit1));
        }
        public bool MFAIterate(FloatBuffer profileBuffer, DoubleBuffer parametersBuffer)
        {
            // The Z after the closing parenthesis means the Java method returns boolean, which is
            // read with CallBooleanMethod and passed back unchanged.
            IntPtr method = JNIEnv.GetMethodID(class_ref, "MFAiterateLM", "(Ljava/nio/FloatBuffer;Ljava/nio/DoubleBuffer;)Z");
            bool converged = JNIEnv.CallBooleanMethod(this.Handle, method,
                new JValue(profileBuffer),
                new JValue(parametersBuffer));

            return converged;
        }
        public void MFAInterpolateProfile(DoubleBuffer paramsBuffer,DoubleBuffer fitProfileBuffer, DoubleBuffer fitErrorBuffer)
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "MFAinterpolateProfile", "(Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;)V");
            JNIEnv.CallVoidMethod(this.Handle, method, new JValue(paramsBuffer), new JValue(fitProfileBuffer), new JValue(fitErrorBuffer));
        }
        public bool AlignProfile(DoubleBuffer profileBuffer, DoubleBuffer referenceBuffer, DoubleBuffer alignedBuffer, int size)
        {
            // The Java method name here is all lowercase and must match the Java side exactly, or
            // the method lookup fails; the descriptor ends with the int size and a boolean return.
            IntPtr method = JNIEnv.GetMethodID(class_ref, "alignprofile", "(Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;I)Z");
            bool converged = JNIEnv.CallBooleanMethod(this.Handle, method,
                new JValue(profileBuffer),
                new JValue(referenceBuffer),
                new JValue(alignedBuffer),
                new JValue( size));

            return converged;
        }
        public bool FitGaussian(DoubleBuffer signalBuffer, int signalSize, DoubleBuffer paramsBuffer, int paramsSize, bool offset)
        {
            // The bool offset goes across as a JNI boolean, matching the Z just before the closing
            // parenthesis.
            IntPtr method = JNIEnv.GetMethodID(class_ref, "fitGaussian", "(Ljava/nio/DoubleBuffer;ILjava/nio/DoubleBuffer;IZ)Z");
            bool converged = JNIEnv.CallBooleanMethod(this.Handle, method,
                new JValue(signalBuffer),
                new JValue(signalSize),
                new JValue(paramsBuffer),
                new JValue(paramsSize),
                new JValue(offset));

            return converged;
        }
        public bool FitBaseline(DoubleBuffer parameters, DoubleBuffer dataX, DoubleBuffer dataY, int nData,int order)
        {
            IntPtr method = JNIEnv.GetMethodID(class_ref, "fitBaseline", "(Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;Ljava/nio/DoubleBuffer;II)Z");
            bool converged = JNIEnv.CallBooleanMethod(this.Handle, method,
                new JValue(parameters),
                new JValue(dataX),
                new JValue(dataY),
                new JValue(nData),
                new JValue(order));

            return converged;
        }

        // MEMBERS   

        static IntPtr id_ctor;
        /// <summary>
        /// Resolved once, when the type is first used; every method ID lookup and the exact-type
        /// constructor rely on this class reference.
        /// </summary>
        static readonly IntPtr class_ref = JNIEnv.FindClass("com/jalmetix/lmndk/LMNDK");
    }

    /// <summary>
    /// Profile LM fitter analyser, calling native code through JNI.
    /// </summary>
    public class ModelFitterAnalyser : ModelFitterAnalyserBase
    {
        /// <summary>
        /// A single Java peer, created in the constructor and shared by every fitting call of this
        /// analyser.
        /// </summary>
        private LMNDKOp _lmNDK;
        private ProfileModel _profileModel;
        private FloatBuffer _modelProfilesBuffer;
        private FloatBuffer _modelValuesBuffer;
        private FloatBuffer _modelVariancesBuffer;
        private FloatBuffer _profileBuffer;
        private FloatBuffer _maskBuffer;
        private DoubleBuffer _paramsBuffer;
        private DoubleBuffer _fitProfileBuffer;
        private DoubleBuffer _fitErrorBuffer;
        private DoubleBuffer _fit0Buffer;
        private DoubleBuffer _fit1Buffer;
        private DoubleBuffer _weightsBuffer;
        /// <summary>
        /// The row count and row length of the model profiles, taken from the list and from its
        /// first entry, then passed to MFAInitiate as the model's dimensions.
        /// </summary>
        private int _numRowsProfileModelBindingData;
        private int _colSizeProfileModelBindingData;

        /// <summary>
        /// Constructor of object analyser. Performs JVM preparation, parameter initialisation and buffer bindings.
        /// </summary>
        /// <param name="model">The profile model for LM</param>
        /// <param name="maskPadding">The padding of the profile mask for LM</param>
        /// <param name="mode">The mode of LM, Constant or Linear</param>
        /// <param name="logger">A logger optional</param>
        public ModelFitterAnalyser(ProfileModel model, int maskPadding, double maxMSE, EModeMFA mode = EModeMFA.MODE_CONST, ILogger logger = null)
            : base(model, maskPadding, maxMSE, mode, logger)
        {
            _lmNDK = new LMNDKOp();
            _profileModel = model;
            _numRowsProfileModelBindingData = _profileModel.Profiles.Count;
            // Profiles[0] requires at least one profile, so an empty list throws here before any
            // buffer is allocated.
            _colSizeProfileModelBindingData = _profileModel.Profiles[0].Length;

            // Each buffer is sized in bytes as element count times element size; for example, 100
            // profile samples take 400 bytes as floats. Native byte order keeps the stored layout
            // the same as the host's own.
            _profileBuffer = ByteBuffer.AllocateDirect(_lenProfile * sizeof(float)).Order(ByteOrder.NativeOrder()).AsFloatBuffer();
            _paramsBuffer = ByteBuffer.AllocateDirect(_numParams * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _fitProfileBuffer = ByteBuffer.AllocateDirect(_lenProfile * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _fitErrorBuffer = ByteBuffer.AllocateDirect(_lenProfile * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _maskBuffer = ByteBuffer.AllocateDirect(_mask.Length * sizeof(float)).Order(ByteOrder.NativeOrder()).AsFloatBuffer();
            _weightsBuffer = ByteBuffer.AllocateDirect(_weights.Length * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
            _modelProfilesBuffer = ByteBuffer.AllocateDirect(_profileModel.BindingProfiles.Length * sizeof(float)).Order(ByteOrder.NativeOrder()).AsFloatBuffer();
            _modelValuesBuffer = ByteBuffer.AllocateDirect(_profileModel.BindingValues.Length * sizeof(float)).Order(ByteOrder.NativeOrder()).AsFloatBuffer();
            _modelVariancesBuffer = ByteBuffer.AllocateDirect(_profileModel.BindingVariances.Length * sizeof(float)).Order(ByteOrder.NativeOrder()).AsFloatBuffer();

            // Only direct buffers have an address that GetDirectBufferAddress can return, so each
            // buffer is checked before Marshal.Copy writes into its memory.
            if (!_maskBuffer.IsDirect || !_weightsBuffer.IsDirect || !_modelProfilesBuffer.IsDirect || !_modelValuesBuffer.IsDirect || !_modelVariancesBuffer.IsDirect)
            {
                throw new ArgumentException("LM NIO Buffer is not direct!");
            }
            var maskAddress = _maskBuffer.GetDirectBufferAddress();
            // Marshal.Copy writes the managed array straight into the buffer's memory, bypassing
            // the buffer's put methods, so the buffer position is left unchanged.
            System.Runtime.InteropServices.Marshal.Copy(_mask, 0, maskAddress, _mask.Length);
            var weightsAddress = _weightsBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(_weights, 0, weightsAddress, _weights.Length);
            var modelProfilesAddress = _modelProfilesBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(_profileModel.BindingProfiles, 0, modelProfilesAddress, _profileModel.BindingProfiles.Length);
            var modelValuesAddress = _modelValuesBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(_profileModel.BindingValues, 0, modelValuesAddress, _profileModel.BindingValues.Length);
            var modelVariancesAddress = _modelVariancesBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(_profileModel.BindingVariances, 0, modelVariancesAddress, _profileModel.BindingVariances.Length);


            // Initiation comes first, with the sizes, mask, weights and mode; the setters that
            // follow then supply the model data.
            _lmNDK.MFAInitiate(_lenProfile, _numParams, _maskBuffer, _weightsBuffer, _numRowsProfileModelBindingData, _colSizeProfileModelBindingData, (int)_mode);
            _lmNDK.MFASetValues(_modelValuesBuffer);
            _lmNDK.MFASetProfiles(_modelProfilesBuffer);
            _lmNDK.MFASetVariances(_modelVariancesBuffer);
            // The linear fit data is built and sent only in linear mode; in constant mode both fit
            // buffers stay null.
            if (_mode == EModeMFA.MODE_LINEAR)
            {
                _fit0Buffer = ByteBuffer.AllocateDirect(_linearFit[0].Length * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
                _fit1Buffer = ByteBuffer.AllocateDirect(_linearFit[1].Length * sizeof(double)).Order(ByteOrder.NativeOrder()).AsDoubleBuffer();
                if (!_fit0Buffer.IsDirect || !_fit1Buffer.IsDirect)
                {
                    throw new ArgumentException("LM NIO Buffer is not direct!");
                }
                var fit0Address = _fit0Buffer.GetDirectBufferAddress();
                var fit1Address = _fit1Buffer.GetDirectBufferAddress();
                System.Runtime.InteropServices.Marshal.Copy(_linearFit[0], 0, fit0Address, _linearFit[0].Length);
                System.Runtime.InteropServices.Marshal.Copy(_linearFit[1], 0, fit1Address, _linearFit[1].Length);
                _lmNDK.MFASetLinearModeFitData(_fit0Buffer, _fit1Buffer);
            }
        }
        

        /// <summary>
        /// Uses the shared profile and parameter buffers, so each call overwrites whatever the
        /// previous call left in them.
        /// </summary>
        protected override bool FitProfile(float[] profile, double[] parameters)
        {
            if (!_profileBuffer.IsDirect || !_paramsBuffer.IsDirect)
            {
                throw new ArgumentException("LM NIO Buffer is not direct!");
            }
            var profileAddress = _profileBuffer.GetDirectBufferAddress();
            // Exactly _lenProfile floats and _numParams doubles are copied; an array shorter than
            // its count makes Marshal.Copy throw.
            System.Runtime.InteropServices.Marshal.Copy(profile, 0, profileAddress, _lenProfile);
            var paramsAddress = _paramsBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(parameters, 0, paramsAddress, _numParams);
            bool converged = _lmNDK.MFAIterate(_profileBuffer, _paramsBuffer);
            // The parameters are copied back into the caller's array after the call, so that array
            // is both input and output; the returned flag is the Java method's boolean as
            // received.
            System.Runtime.InteropServices.Marshal.Copy(_paramsBuffer.GetDirectBufferAddress(), parameters, 0, _numParams);
            return converged;
        }

        protected override void InterpolateProfile(double[] parameters)
        {
            if (!_paramsBuffer.IsDirect || !_fitErrorBuffer.IsDirect || !_fitProfileBuffer.IsDirect )
            {
                throw new ArgumentException("LM NIO Buffer is not direct!");
            }
            var paramsAddress = _paramsBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(parameters, 0, paramsAddress, _numParams);
            // The parameters go in through the shared buffer; after the call, the fit profile and
            // fit error buffers are copied into the inherited _fitProfile and _fitError arrays,
            // _lenProfile values each.
            _lmNDK.MFAInterpolateProfile(_paramsBuffer, _fitProfileBuffer, _fitErrorBuffer);
            System.Runtime.InteropServices.Marshal.Copy(_fitProfileBuffer.GetDirectBufferAddress(), _fitProfile, 0, _lenProfile);
            System.Runtime.InteropServices.Marshal.Copy(_fitErrorBuffer.GetDirectBufferAddress(), _fitError, 0, _lenProfile);
        }
    }
}
