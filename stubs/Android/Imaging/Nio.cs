// Stand-in for Mono.Android's Java.Nio: direct buffers over native memory (so GetDirectBufferAddress gives an address
// that Marshal.Copy can use), in the machine's byte order, with typed int, float and double views.
using System;
using System.Runtime.InteropServices;

namespace Java.Nio
{
    [Android.Runtime.Register("java/nio/ByteOrder")]
    public sealed class ByteOrder : Java.Lang.Object
    {
        private static readonly ByteOrder _bigEndian = new ByteOrder();
        private static readonly ByteOrder _littleEndian = new ByteOrder();

        private ByteOrder()
        {
        }

        public static ByteOrder BigEndian => _bigEndian;

        public static ByteOrder LittleEndian => _littleEndian;

        public static ByteOrder NativeOrder()
        {
            return BitConverter.IsLittleEndian ? _littleEndian : _bigEndian;
        }
    }

    /// <summary>The native block behind a direct buffer and its views; freed when the last of them is collected.</summary>
    internal sealed class DirectMemory
    {
        public DirectMemory(int bytes)
        {
            Address = Marshal.AllocHGlobal(Math.Max(bytes, 1));
            Length = bytes;
            Marshal.Copy(new byte[bytes], 0, Address, bytes);
        }

        ~DirectMemory()
        {
            Marshal.FreeHGlobal(Address);
        }

        public IntPtr Address { get; }

        public int Length { get; }
    }

    [Android.Runtime.Register("java/nio/Buffer")]
    public abstract class Buffer : Java.Lang.Object
    {
        internal readonly DirectMemory _memory;
        private readonly int _elementSize;

        internal Buffer(DirectMemory memory, int elementSize)
        {
            _memory = memory;
            _elementSize = elementSize;
        }

        public bool IsDirect => true;

        public IntPtr GetDirectBufferAddress()
        {
            return _memory.Address;
        }

        public int Capacity()
        {
            return _memory.Length / _elementSize;
        }

        /// <summary>The address of element index, after a bounds check.</summary>
        internal IntPtr At(int index)
        {
            if (index < 0 || index >= Capacity())
            {
                throw new IndexOutOfRangeException("Buffer index " + index + " outside 0.." + (Capacity() - 1));
            }

            return _memory.Address + index * _elementSize;
        }
    }

    [Android.Runtime.Register("java/nio/ByteBuffer")]
    public sealed class ByteBuffer : Buffer
    {
        private ByteBuffer(DirectMemory memory) : base(memory, 1)
        {
        }

        public static ByteBuffer AllocateDirect(int capacity)
        {
            return new ByteBuffer(new DirectMemory(capacity));
        }

        /// <summary>Only the machine's order is kept: the typed views read and write in it.</summary>
        public ByteBuffer Order(ByteOrder bo)
        {
            if (bo != ByteOrder.NativeOrder())
            {
                throw new NotSupportedException("The stand-in's buffers hold values in the machine's byte order only");
            }

            return this;
        }

        public IntBuffer AsIntBuffer()
        {
            return new IntBuffer(_memory);
        }

        public FloatBuffer AsFloatBuffer()
        {
            return new FloatBuffer(_memory);
        }

        public DoubleBuffer AsDoubleBuffer()
        {
            return new DoubleBuffer(_memory);
        }
    }

    [Android.Runtime.Register("java/nio/IntBuffer")]
    public sealed class IntBuffer : Buffer
    {
        internal IntBuffer(DirectMemory memory) : base(memory, sizeof(int))
        {
        }

        public int Get(int index)
        {
            return Marshal.ReadInt32(At(index));
        }

        public IntBuffer Put(int index, int i)
        {
            Marshal.WriteInt32(At(index), i);
            return this;
        }
    }

    [Android.Runtime.Register("java/nio/FloatBuffer")]
    public sealed class FloatBuffer : Buffer
    {
        internal FloatBuffer(DirectMemory memory) : base(memory, sizeof(float))
        {
        }

        public float Get(int index)
        {
            return BitConverter.Int32BitsToSingle(Marshal.ReadInt32(At(index)));
        }

        public FloatBuffer Put(int index, float f)
        {
            Marshal.WriteInt32(At(index), BitConverter.SingleToInt32Bits(f));
            return this;
        }
    }

    [Android.Runtime.Register("java/nio/DoubleBuffer")]
    public sealed class DoubleBuffer : Buffer
    {
        internal DoubleBuffer(DirectMemory memory) : base(memory, sizeof(double))
        {
        }

        public double Get(int index)
        {
            return BitConverter.Int64BitsToDouble(Marshal.ReadInt64(At(index)));
        }

        public DoubleBuffer Put(int index, double d)
        {
            Marshal.WriteInt64(At(index), BitConverter.DoubleToInt64Bits(d));
            return this;
        }
    }
}
