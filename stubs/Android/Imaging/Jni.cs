// Stand-in for Mono.Android's JNI layer (Android.Runtime.JNIEnv, JValue, RegisterAttribute): there is no Java VM
// here, so a "Java class" is a managed class that carries [JavaClass("pkg/Name")]. FindClass finds it among the
// loaded assemblies, GetMethodID picks its method (or constructor for "<init>") by name and JNI signature, and the
// Call*Method calls invoke it. Handles are keys into a table of live objects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; }

        public string Connector { get; }

        public bool DoNotGenerateAcw { get; set; }
    }

    /// <summary>
    /// The stand-in's own marker (not in Mono.Android): the managed class that plays the Java class of this name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public struct JValue
    {
        internal readonly object Value;

        public JValue(bool value)
        {
            Value = value;
        }

        public JValue(int value)
        {
            Value = value;
        }

        public JValue(long value)
        {
            Value = value;
        }

        public JValue(float value)
        {
            Value = value;
        }

        public JValue(double value)
        {
            Value = value;
        }

        public JValue(IJavaObject value)
        {
            Value = value;
        }
    }

    public static class JNIEnv
    {
        private static readonly ConcurrentDictionary<IntPtr, object> _objects = new ConcurrentDictionary<IntPtr, object>();
        private static readonly ConcurrentDictionary<string, IntPtr> _classes = new ConcurrentDictionary<string, IntPtr>();
        private static readonly ConcurrentDictionary<string, IntPtr> _methods = new ConcurrentDictionary<string, IntPtr>();
        private static long _nextHandle;

        public static IntPtr FindClass(string classname)
        {
            return _classes.GetOrAdd(classname, name =>
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(LoadableTypes)
                    .FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.Name == name);
                if (type == null)
                {
                    throw new Java.Lang.ClassNotFoundException(name.Replace('/', '.'));
                }

                return NewHandle(type);
            });
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            Type type = (Type)Resolve(kls);
            return _methods.GetOrAdd(type.AssemblyQualifiedName + "::" + name + signature, key =>
            {
                Type[] parameters = ParameterTypes(signature);
                MethodBase method = name == "<init>"
                    ? type.GetConstructor(parameters)
                    : type.GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, parameters, null);
                if (method == null)
                {
                    throw new Java.Lang.NoSuchMethodError(type.Name + "." + name + signature);
                }

                return NewHandle(method);
            });
        }

        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature)
        {
            Type type = (Type)Resolve(kls);
            return _methods.GetOrAdd(type.AssemblyQualifiedName + "::static " + name + signature, key =>
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, ParameterTypes(signature), null);
                if (method == null)
                {
                    throw new Java.Lang.NoSuchMethodError(type.Name + "." + name + signature);
                }

                return NewHandle(method);
            });
        }

        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            var ctor = (ConstructorInfo)Resolve(jmethod);
            return NewHandle(ctor.Invoke(Arguments(ctor, parms)));
        }

        /// <summary>The Java class is the one named by the [Register] attribute of the type or of its nearest base.</summary>
        public static IntPtr CreateInstance(Type type, string signature, params JValue[] constructorParameters)
        {
            RegisterAttribute register = null;
            for (Type t = type; t != null && register == null; t = t.BaseType)
            {
                register = t.GetCustomAttribute<RegisterAttribute>(false);
            }

            if (register == null)
            {
                throw new ArgumentException("No Java class is registered for " + type.FullName);
            }

            IntPtr kls = FindClass(register.Name);
            return NewObject(kls, GetMethodID(kls, "<init>", signature), constructorParameters);
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            Invoke(jobject, jmethod, parms);
        }

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            return (bool)Invoke(jobject, jmethod, parms);
        }

        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            return (int)Invoke(jobject, jmethod, parms);
        }

        public static double CallDoubleMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            return (double)Invoke(jobject, jmethod, parms);
        }

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            return ToHandle(Invoke(jobject, jmethod, parms));
        }

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            InvokeStatic(jmethod, parms);
        }

        public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            return (bool)InvokeStatic(jmethod, parms);
        }

        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            return ToHandle(InvokeStatic(jmethod, parms));
        }

        public static void DeleteLocalRef(IntPtr jobject)
        {
            _objects.TryRemove(jobject, out _);
        }

        /// <summary>The object behind a handle (a Java object's peer or a Java-side instance).</summary>
        internal static object Resolve(IntPtr handle)
        {
            if (!_objects.TryGetValue(handle, out object value))
            {
                throw new ArgumentException("Not a live JNI handle: 0x" + handle.ToString("x"));
            }

            return value;
        }

        internal static IntPtr ToHandle(object value)
        {
            if (value == null)
            {
                return IntPtr.Zero;
            }

            if (value is IJavaObject peer && peer.Handle != IntPtr.Zero)
            {
                return peer.Handle;
            }

            return NewHandle(value);
        }

        internal static IntPtr NewHandle(object value)
        {
            var handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
            _objects[handle] = value;
            return handle;
        }

        private static object Invoke(IntPtr jobject, IntPtr jmethod, JValue[] parms)
        {
            var method = (MethodInfo)Resolve(jmethod);
            return Call(method, Resolve(jobject), parms);
        }

        private static object InvokeStatic(IntPtr jmethod, JValue[] parms)
        {
            var method = (MethodInfo)Resolve(jmethod);
            return Call(method, null, parms);
        }

        private static object Call(MethodInfo method, object target, JValue[] parms)
        {
            try
            {
                return method.Invoke(target, Arguments(method, parms));
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static object[] Arguments(MethodBase method, JValue[] parms)
        {
            ParameterInfo[] parameters = method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object value = parms[i].Value;
                Type type = parameters[i].ParameterType;
                args[i] = value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
            }

            return args;
        }

        /// <summary>The managed parameter types of a JNI method signature such as "(ILjava/nio/IntBuffer;Z)V".</summary>
        private static Type[] ParameterTypes(string signature)
        {
            var types = new List<Type>();
            int i = 1;
            while (signature[i] != ')')
            {
                int dims = 0;
                while (signature[i] == '[')
                {
                    dims++;
                    i++;
                }

                Type type;
                if (signature[i] == 'L')
                {
                    int end = signature.IndexOf(';', i);
                    type = JavaType(signature.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    type = Primitive(signature[i]);
                    i++;
                }

                for (int d = 0; d < dims; d++)
                {
                    type = type.MakeArrayType();
                }

                types.Add(type);
            }

            return types.ToArray();
        }

        private static Type Primitive(char code)
        {
            switch (code)
            {
                case 'Z': return typeof(bool);
                case 'B': return typeof(sbyte);
                case 'C': return typeof(char);
                case 'S': return typeof(short);
                case 'I': return typeof(int);
                case 'J': return typeof(long);
                case 'F': return typeof(float);
                case 'D': return typeof(double);
                default: throw new ArgumentException("Not a JNI type code: " + code);
            }
        }

        /// <summary>A Java reference type: a bound type whose [Register] names it, else a [JavaClass] type, else string.</summary>
        private static Type JavaType(string name)
        {
            if (name == "java/lang/String")
            {
                return typeof(string);
            }

            if (name == "java/lang/Object")
            {
                return typeof(object);
            }

            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(LoadableTypes)
                .FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name
                    && !t.GetCustomAttribute<RegisterAttribute>(false).DoNotGenerateAcw);
            return type ?? (Type)Resolve(FindClass(name));
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}

namespace Java.Lang
{
    public partial class Object : Android.Runtime.IJavaObject
    {
        protected void SetHandle(IntPtr value, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = value;
        }

        /// <summary>The peer behind a handle: the object itself when it is one, else a wrapper built with its (IntPtr, JniHandleOwnership) constructor.</summary>
        public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class, Android.Runtime.IJavaObject
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }

            object value = Android.Runtime.JNIEnv.Resolve(handle);
            if (transfer == Android.Runtime.JniHandleOwnership.TransferLocalRef && (value as Android.Runtime.IJavaObject)?.Handle != handle)
            {
                Android.Runtime.JNIEnv.DeleteLocalRef(handle);
            }

            return value as T ?? (T)Activator.CreateInstance(typeof(T), handle, transfer);
        }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    public class NoSuchMethodError : Exception
    {
        public NoSuchMethodError(string message) : base(message)
        {
        }
    }
}
