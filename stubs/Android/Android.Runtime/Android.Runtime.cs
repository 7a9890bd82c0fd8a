// Plain stand-in for Xamarin.Android's Android.Runtime interop types (the Android host cannot run here).
using System;

namespace Android.Runtime
{
    /// <summary>An object with a Java peer.</summary>
    public interface IJavaObject : IDisposable
    {
        /// <summary>The peer handle.</summary>
        IntPtr Handle { get; }
    }

    /// <summary>How a wrapper treats the JNI reference it is given.</summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2
    }

    /// <summary>Marks a parameter whose enum was generated from Java constants.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Updates resource ids of library projects; the ids are final here, so nothing changes.</summary>
    public static class ResourceIdManager
    {
        /// <summary>Called by the generated Resource classes; the ids in the designer are already final.</summary>
        public static void UpdateIdValues() { }
    }

    /// <summary>Interop helpers.</summary>
    public static class Extensions
    {
        /// <summary>Casts a Java object to another bound type, throwing InvalidCastException as Java would.</summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }
            return instance as T ?? throw new InvalidCastException($"{instance.GetType().FullName} cannot be cast to {typeof(T).FullName}");
        }
    }
}
