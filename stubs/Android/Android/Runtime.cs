// Stand-in for Mono.Android's Android.Runtime: JNI handle ownership, the generated-enum marker and the resource id
// updater of the generated Resource classes.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        private static bool _updated;

        /// <summary>
        /// Runs the application's Resource.UpdateIdValues once, so that library Resource classes take the app's ids.
        /// </summary>
        public static void UpdateIdValues()
        {
            if (_updated)
            {
                return;
            }

            _updated = true;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types.Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    type.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes)?.Invoke(null, null);
                }
            }
        }
    }
}
