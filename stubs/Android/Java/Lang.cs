// Stand-in for Java.Lang: the bridged Java base types (Object, Throwable, Exception, String...).
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>A Java object peer; here just a managed object with a fake handle.</summary>
    public class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; protected set; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>java.lang.Throwable, bridged as a .NET exception.</summary>
    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }

        /// <summary>Wraps a .NET exception (returns it as is when it already is a Throwable).</summary>
        public static Throwable FromException(System.Exception e) =>
            e as Throwable ?? new Throwable(e?.Message, e);
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    /// <summary>java.lang.String as an IJavaObject.</summary>
    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
    }

    /// <summary>java.lang.CharSequence.</summary>
    public interface ICharSequence : IJavaObject { }

    public class ClassLoader : Object { }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
