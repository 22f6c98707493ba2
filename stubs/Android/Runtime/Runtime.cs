// Stand-in for Android.Runtime: the Java bridge basics (IJavaObject, handle ownership, attributes,
// the unhandled-exception event and the Java collections the xcheng binder marshals).
using System.Collections;
using System.Collections.Specialized;

namespace Android.Runtime
{
    /// <summary>An object with a Java peer.</summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Names the Java member a managed member binds to.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised for an exception that would crash the process (the AndroidHost raises it).</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Offers the exception to the subscribers; true when one handled it.</summary>
        public static bool RaiseThrowable(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    /// <summary>java.util.HashMap as a .NET dictionary.</summary>
    public class JavaDictionary : OrderedDictionary, IJavaObject
    {
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }

    public class JavaDictionary<K, V> : JavaDictionary
    {
        public void Add(K key, V value) => base.Add(key, value);
    }

    /// <summary>java.util.ArrayList as a .NET list.</summary>
    public class JavaList : ArrayList, IJavaObject
    {
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }
}
