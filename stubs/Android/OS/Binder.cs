// Stand-in for Android's binder IPC (Android.OS.IBinder/IInterface/Binder/Parcel): in-process,
// a Parcel is an ordered list of values read back in the order they were written.
using Android.Runtime;

namespace Android.OS
{
    public interface IInterface : IJavaObject
    {
        IBinder AsBinder();
    }

    public interface IBinder : IJavaObject
    {
        IInterface QueryLocalInterface(string descriptor);
        bool Transact(int code, Parcel data, Parcel reply, int flags);
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        IInterface owner;
        string descriptor;

        public void AttachInterface(IInterface owner, string descriptor)
        {
            this.owner = owner;
            this.descriptor = descriptor;
        }

        public IInterface QueryLocalInterface(string descriptor) => descriptor == this.descriptor ? owner : null;

        public bool Transact(int code, Parcel data, Parcel reply, int flags)
        {
            data?.SetDataPosition(0);
            var handled = OnTransact(code, data, reply, flags);
            reply?.SetDataPosition(0);
            return handled;
        }

        /// <summary>
        /// Returns false for every code here, while Android's Binder.onTransact itself answers the
        /// interface and dump transactions.
        /// </summary>
        protected virtual bool OnTransact(int code, Parcel data, Parcel reply, int flags) => false;
    }

    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object> values = new();
        int position;

        public static Parcel Obtain() => new();
        public void Recycle() { values.Clear(); position = 0; }
        public void SetDataPosition(int pos) => position = pos;

        public void WriteValue(object value) => values.Add(value);

        /// <summary>The next value, or the type's default past the end (as Android reads zeros).</summary>
        public T ReadValue<T>() => position < values.Count && values[position++] is T t ? t : default;

        public void WriteInterfaceToken(string descriptor) => WriteValue(descriptor);
        public void EnforceInterface(string descriptor)
        {
            var token = ReadValue<string>();
            if (token != descriptor) throw new Java.Lang.SecurityException($"Binder invocation to an incorrect interface: {token}");
        }

        public void WriteNoException() => WriteValue(0);
        public void ReadException()
        {
            // Any nonzero code throws a plain Java.Lang.Exception here, whereas Android maps the
            // code to a specific exception class.
            if (ReadValue<int>() != 0) throw new Java.Lang.Exception(ReadValue<string>());
        }

        public void WriteInt(int v) => WriteValue(v);
        /// <summary>
        /// A slot written with another type, such as a long, reads as 0 here and the position still
        /// moves on; Android would read the raw bytes as an int.
        /// </summary>
        public int ReadInt() => ReadValue<int>();
        public void WriteLong(long v) => WriteValue(v);
        public long ReadLong() => ReadValue<long>();
        public void WriteDouble(double v) => WriteValue(v);
        public double ReadDouble() => ReadValue<double>();
        public void WriteString(string v) => WriteValue(v);
        public string ReadString() => ReadValue<string>();
        public void WriteStrongBinder(IBinder binder) => WriteValue(binder);
        public IBinder ReadStrongBinder() => ReadValue<IBinder>();
        public void WriteStringArray(string[] v) => WriteValue(v?.ToArray());
        public string[] CreateStringArray() => ReadValue<string[]>();
        public void WriteByteArray(byte[] v) => WriteValue(v?.ToArray());
        public byte[] CreateByteArray() => ReadValue<byte[]>();

        public void WriteMap(System.Collections.IDictionary map)
        {
            JavaDictionary copy = null;
            if (map != null) { copy = new JavaDictionary(); foreach (System.Collections.DictionaryEntry e in map) copy.Add(e.Key, e.Value); }
            WriteValue(copy);
        }
        public System.Collections.IDictionary ReadHashMap(Java.Lang.ClassLoader loader) => ReadValue<JavaDictionary>();

        public void WriteList(System.Collections.IList list)
        {
            JavaList copy = null;
            if (list != null) { copy = new JavaList(); copy.AddRange(list); }
            WriteValue(copy);
        }
        public System.Collections.IList ReadArrayList(Java.Lang.ClassLoader loader) => ReadValue<JavaList>();
    }
}
