// Stand-in for Java.IO: File (a path on the device's storage) and IOException.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }
}

namespace Java.Net
{
    public class SocketException : Java.IO.IOException
    {
        public SocketException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    /// <summary>java.util.UUID.</summary>
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;
        UUID(Guid value) { this.value = value; }
        public static UUID FromString(string text) => new(Guid.Parse(text));
        public override string ToString() => value.ToString();
    }
}

namespace Java.Interop
{
    /// <summary>Marks the Java.Interop namespace (the app only imports it).</summary>
    internal static class NamespaceMarker { }
}
