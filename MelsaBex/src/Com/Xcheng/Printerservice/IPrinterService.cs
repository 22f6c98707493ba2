// IPrinterService.cs

using System;
using System.Collections;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using AndroidString = Java.Lang.String;

namespace Com.Xcheng.Printerservice
{
    /// <summary>
    /// The terminal's printer service: the print calls that its Stub and Proxy carry. Obtain it from
    /// IPrinterServiceStub.AsInterface using the binder returned when binding to the service.
    /// </summary>
    public partial interface IPrinterService : IInterface
    {
        /// <summary>
        /// This call and the next two take no callback, so the caller learns the outcome only from
        /// the reply parcel: nothing for this one, and a string for each of the two version
        /// queries.
        /// </summary>
        void UpgradePrinter();
        /// <summary>
        /// Returns the string the service wrote after its no-exception header. Parcel strings can
        /// be null, so the result is null when the service writes null.
        /// </summary>
        string GetFirmwareVersion();
        string GetBootloaderVersion();
        /// <summary>
        /// Each method from here on takes an IPrinterCallback as its last argument. Null is
        /// accepted: the Proxy sends a null binder, and the stub passes null on to the
        /// implementation.
        /// </summary>
        void PrinterInit(IPrinterCallback callback);
        void PrinterReset(IPrinterCallback callback);
        /// <summary>
        /// n crosses the wire as a plain int with no range check on this side. Any value, including
        /// zero or a negative number, reaches the service unchanged.
        /// </summary>
        void PrintWrapPaper(int n, IPrinterCallback callback);
        void PrintText(string text, IPrinterCallback callback);
        /// <summary>
        /// attributes must hold only values a Parcel map can write. The Proxy sends it with
        /// WriteMap, and the stub rebuilds it as a JavaDictionary.
        /// </summary>
        void PrintTextWithAttributes(string text, JavaDictionary attributes, IPrinterCallback callback);
        /// <summary>
        /// The text array and the attribute list travel as separate Parcel items, text first.
        /// Nothing on this side checks that their lengths agree.
        /// </summary>
        void PrintColumnsTextWithAttributes(string[] text, JavaList attributes, IPrinterCallback callback);
        /// <summary>
        /// A null bitmap is allowed. It is sent as a single 0 flag and arrives at the service as
        /// null.
        /// </summary>
        void PrintBitmap(Bitmap bitmap, IPrinterCallback callback);
        void PrintBitmapWithAttributes(Bitmap bitmap, JavaDictionary attributes, IPrinterCallback callback);
        /// <summary>
        /// content, align, width and height are sent in exactly this order, followed by showContent
        /// as an int. Swapping two of the int parameters here or in the Proxy would still parse,
        /// but it would silently exchange their meanings.
        /// </summary>
        void PrintBarCode(string content, int align, int width, int height, bool showContent, IPrinterCallback callback);
        /// <summary>
        /// align and size are passed through as raw ints. Their meaning and valid range are decided
        /// by the service.
        /// </summary>
        void PrintQRCode(string text, int align, int size, IPrinterCallback callback);
        void SetPrinterSpeed(int level, IPrinterCallback callback);
        /// <summary>
        /// The bytes skip every formatting call above and reach the service as one byte array.
        /// </summary>
        void SendRAWData(byte[] data, IPrinterCallback callback);
        /// <summary>
        /// Unlike the print calls, this returns a value: an int read from the reply after the
        /// exception header.
        /// </summary>
        int PrinterTemperature(IPrinterCallback callback);
        /// <summary>
        /// The service answers with an int, and the Proxy turns it into a bool, so only zero means
        /// false.
        /// </summary>
        bool PrinterPaper(IPrinterCallback callback);
        /// <summary>
        /// This has the same wire shape as PrintWrapPaper, an int followed by the callback, but
        /// uses its own transaction code.
        /// </summary>
        void PrintStepWrapPaper(int n, IPrinterCallback callback);
    }

    /// <summary>
    /// Binder-side contract of the printer service. The Proxy nested below is what the app uses to
    /// drive the remote printer. Transaction codes, argument order and the descriptor must all stay
    /// identical to the service's definition, or calls land on the wrong method or fail the
    /// interface check.
    /// </summary>
    public abstract class IPrinterServiceStub : Binder, IInterface, IPrinterService
    {
        /// <summary>
        /// Must equal the service's interface token exactly, because EnforceInterface on the
        /// service side compares it.
        /// </summary>
        const string descriptor = "com.xcheng.printerservice.IPrinterService";

        /// <summary>
        /// A concrete service subclass supplies these eighteen bodies. OnTransact calls them on
        /// this object after unmarshalling, so each signature must match its IPrinterService
        /// counterpart. The Proxy does not derive from this class and never calls them.
        /// </summary>
        public abstract void UpgradePrinter();
        public abstract string GetFirmwareVersion();
        public abstract string GetBootloaderVersion();
        public abstract void PrinterInit(IPrinterCallback callback);
        public abstract void PrinterReset(IPrinterCallback callback);
        public abstract void PrintWrapPaper(int n, IPrinterCallback callback);
        public abstract void PrintText(string text, IPrinterCallback callback);
        public abstract void PrintTextWithAttributes(string text, JavaDictionary attributes, IPrinterCallback callback);
        public abstract void PrintColumnsTextWithAttributes(string[] text, JavaList attributes, IPrinterCallback callback);
        public abstract void PrintBitmap(Bitmap bitmap, IPrinterCallback callback);
        public abstract void PrintBitmapWithAttributes(Bitmap bitmap, JavaDictionary attributes, IPrinterCallback callback);
        public abstract void PrintBarCode(string content, int align, int width, int height, bool showContent, IPrinterCallback callback);
        public abstract void PrintQRCode(string text, int align, int size, IPrinterCallback callback);
        public abstract void SetPrinterSpeed(int level, IPrinterCallback callback);
        public abstract void SendRAWData(byte[] data, IPrinterCallback callback);
        /// <summary>
        /// OnTransact writes the value returned here back with WriteInt, and the Proxy reads it
        /// after ReadException.
        /// </summary>
        public abstract int PrinterTemperature(IPrinterCallback callback);
        public abstract bool PrinterPaper(IPrinterCallback callback);
        public abstract void PrintStepWrapPaper(int n, IPrinterCallback callback);

        /// <summary>
        /// Attaching the descriptor makes QueryLocalInterface on this binder return this object.
        /// That lets AsInterface give in-process callers the stub itself instead of a Proxy.
        /// </summary>
        public IPrinterServiceStub()
        {
            AttachInterface(this, descriptor);
        }

        /// <summary>
        /// A null binder gives null. A binder from this process gives the local stub. Any other
        /// binder is wrapped in a Proxy, which is the normal path when talking to the printer
        /// service.
        /// </summary>
        public static IPrinterService AsInterface(IBinder obj)
        {
            if (obj == null)
            {
                return null;
            }

            // QueryLocalInterface returns an object only when the binder lives in this process and
            // was attached under the same descriptor. For a remote service binder it returns null.
            IInterface iin = obj.QueryLocalInterface(descriptor);

            // A local object of some other type registered under this descriptor fails the type
            // test, so it is wrapped in a Proxy just like a remote binder.
            if (iin != null && iin is IPrinterService)
            {
                return (IPrinterService) iin;
            }

            // Each call builds a fresh Proxy that holds only the binder. Two calls with the same
            // binder therefore give two proxies for the same service.
            return new IPrinterServiceStub.Proxy(obj);
        }

        /// <summary>
        /// The stub is itself the binder, so the object handed to other processes is this instance.
        /// </summary>
        public IBinder AsBinder() => this;

        /// <summary>
        /// Dispatches incoming calls. Each case reads its arguments in the same order the matching
        /// Proxy method writes them. It then writes "no exception" before any return value, because
        /// the caller reads the exception status first.
        /// </summary>
        protected override bool OnTransact (int code, Parcel data, Parcel reply, int flags)
        {
            // Every case reads its arguments in the Proxy's write order and returns true to mark
            // the call as handled. If a case's reads drift from that order, every later argument
            // is decoded from the wrong bytes.
            switch (code)
            {
            case TransactionUpgradePrinter:
                {
                    // EnforceInterface consumes the token the Proxy wrote first and throws if it
                    // is not the descriptor. So for a caller using another interface, no argument
                    // is read and no method runs.
                    data.EnforceInterface(descriptor);
                    this.UpgradePrinter();
                    // Void calls still write the header, because every Proxy method calls
                    // ReadException on the reply.
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionGetFirmwareVersion:
                {
                    data.EnforceInterface(descriptor);
                    string result = this.GetFirmwareVersion();
                    reply.WriteNoException();
                    // WriteString handles a null result, and the Proxy's ReadString then returns
                    // null.
                    reply.WriteString(result);
                    return true;
                }
            
            case TransactionGetBootloaderVersion:
                {
                    data.EnforceInterface(descriptor);
                    string result = this.GetBootloaderVersion();
                    reply.WriteNoException();
                    reply.WriteString(result);
                    return true;
                }
            
            case TransactionPrinterInit:
                {
                    data.EnforceInterface(descriptor);
                    // PrinterInit's only argument is the callback, so the read sequence is the
                    // token and then one binder, matching the Proxy.
                    IPrinterCallback arg0 = null;
                    // The callback may arrive as a null binder, in which case AsInterface passes
                    // null to the method.
                    arg0 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrinterInit(arg0);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrinterReset:
                {
                    data.EnforceInterface(descriptor);
                    IPrinterCallback arg0 = null;
                    arg0 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrinterReset(arg0);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintWrapPaper:
                {
                    data.EnforceInterface(descriptor);
                    int arg0 = 0;
                    // n is read before the callback because the Proxy calls WriteInt before
                    // WriteStrongBinder.
                    arg0 = data.ReadInt();
                    IPrinterCallback arg1 = null;
                    arg1 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintWrapPaper(arg0, arg1);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintText:
                {
                    data.EnforceInterface(descriptor);
                    string arg0 = null;
                    // A null string written by the Proxy comes back as null here and is passed to
                    // PrintText unchanged.
                    arg0 = data.ReadString();
                    IPrinterCallback arg1 = null;
                    arg1 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintText(arg0, arg1);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintTextWithAttributes:
                {
                    data.EnforceInterface(descriptor);
                    string arg0 = null;
                    // The text comes first, then the map, then the callback, following the Proxy's
                    // write order.
                    arg0 = data.ReadString();
                    JavaDictionary arg1 = null;
                    // The attribute map is read with a null class loader, so it relies on the
                    // default loader to rebuild its values.
                    arg1 = (JavaDictionary) data.ReadHashMap(null);
                    IPrinterCallback arg2 = null;
                    arg2 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintTextWithAttributes(arg0, arg1, arg2);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintColumnsTextWithAttributes:
                {
                    data.EnforceInterface(descriptor);
                    string[] arg0 = null;
                    // CreateStringArray reads the length-prefixed array written by
                    // WriteStringArray. A null array comes back as null.
                    arg0 = data.CreateStringArray();
                    JavaList arg1 = null;
                    // Like the attribute map in the previous case, the list is read with a null
                    // class loader and cast to JavaList.
                    arg1 = (JavaList) data.ReadArrayList(null);
                    IPrinterCallback arg2 = null;
                    arg2 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintColumnsTextWithAttributes(arg0, arg1, arg2);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintBitmap:
                {
                    data.EnforceInterface(descriptor);
                    Bitmap arg0 = null;
                    // An int flag precedes the bitmap. 0 means null, and any other value means a
                    // parcelled Bitmap follows. This mirrors the 1/0 the Proxy writes.
                    arg0 = 0!=data.ReadInt () ? (Bitmap) Bitmap.Creator.CreateFromParcel (data) : null;
                    IPrinterCallback arg1 = null;
                    arg1 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintBitmap(arg0, arg1);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintBitmapWithAttributes:
                {
                    data.EnforceInterface(descriptor);
                    Bitmap arg0 = null;
                    // This uses the same presence flag as PrintBitmap. The map is read only after
                    // the bitmap block has been fully consumed.
                    arg0 = 0!=data.ReadInt () ? (Bitmap) Bitmap.Creator.CreateFromParcel (data) : null;
                    JavaDictionary arg1 = null;
                    arg1 = (JavaDictionary) data.ReadHashMap(null);
                    IPrinterCallback arg2 = null;
                    arg2 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintBitmapWithAttributes(arg0, arg1, arg2);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintBarCode:
                {
                    data.EnforceInterface(descriptor);
                    string arg0 = null;
                    // The reads follow the Proxy order: content, align, width, height, and then
                    // the showContent int.
                    arg0 = data.ReadString();
                    int arg1 = 0;
                    arg1 = data.ReadInt();
                    int arg2 = 0;
                    arg2 = data.ReadInt();
                    int arg3 = 0;
                    arg3 = data.ReadInt();
                    bool arg4 = false;
                    // Booleans travel as ints. Any non-zero value reads as true.
                    arg4 = 0!=data.ReadInt();
                    IPrinterCallback arg5 = null;
                    arg5 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintBarCode(arg0, arg1, arg2, arg3, arg4, arg5);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrintQRCode:
                {
                    data.EnforceInterface(descriptor);
                    string arg0 = null;
                    // Text, align and size are read in the order the Proxy's PrintQRCode writes
                    // them.
                    arg0 = data.ReadString();
                    int arg1 = 0;
                    arg1 = data.ReadInt();
                    int arg2 = 0;
                    arg2 = data.ReadInt();
                    IPrinterCallback arg3 = null;
                    arg3 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintQRCode(arg0, arg1, arg2, arg3);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionSetPrinterSpeed:
                {
                    data.EnforceInterface(descriptor);
                    int arg0 = 0;
                    // level is forwarded exactly as read, and nothing here limits its range.
                    arg0 = data.ReadInt();
                    IPrinterCallback arg1 = null;
                    arg1 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.SetPrinterSpeed(arg0, arg1);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionSendRAWData:
                {
                    data.EnforceInterface(descriptor);
                    byte[] arg0 = null;
                    // CreateByteArray reads the length and bytes that WriteByteArray produced. A
                    // null array on the Proxy side arrives here as null.
                    arg0 = data.CreateByteArray();
                    IPrinterCallback arg1 = null;
                    arg1 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.SendRAWData(arg0, arg1);
                    reply.WriteNoException();
                    return true;
                }
            
            case TransactionPrinterTemperature:
                {
                    data.EnforceInterface(descriptor);
                    IPrinterCallback arg0 = null;
                    arg0 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    // The result is held in a local until the no-exception header has been
                    // written, because the header must come first in the reply.
                    int result = this.PrinterTemperature(arg0);
                    reply.WriteNoException();
                    // The int result is written after WriteNoException. The Proxy reads it in the
                    // same order.
                    reply.WriteInt(result);
                    return true;
                }
            
            case TransactionPrinterPaper:
                {
                    data.EnforceInterface(descriptor);
                    IPrinterCallback arg0 = null;
                    arg0 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    // The paper status is computed before anything is written to the reply, so the
                    // header and the flag go out together after the call returns.
                    bool result = this.PrinterPaper(arg0);
                    reply.WriteNoException();
                    // Paper status is sent as 1 or 0, because Parcel has no bool write here.
                    reply.WriteInt(result ? 1 : 0);
                    return true;
                }
            
            case TransactionPrintStepWrapPaper:
                {
                    data.EnforceInterface(descriptor);
                    int arg0 = 0;
                    // This uses the same read order as PrintWrapPaper: n first, then the callback.
                    arg0 = data.ReadInt();
                    IPrinterCallback arg1 = null;
                    arg1 = IPrinterCallbackStub.AsInterface(data.ReadStrongBinder());
                    this.PrintStepWrapPaper(arg0, arg1);
                    reply.WriteNoException();
                    return true;
                }

            default:
                {
                    // Android's interface-descriptor query code. Answering with the descriptor
                    // lets the caller confirm which interface this binder implements.
                    if (code == 1598968902)
                    {
                        reply.WriteString(descriptor);
                        return true;
                    }
                    // Breaking out sends the code on to base.OnTransact below.
                    break;
                }
            }

            // Any code not answered above goes to Binder's default handling. Its return value
            // tells the caller whether the code was recognised.
            return base.OnTransact (code, data, reply, flags);
        }

        /// <summary>
        /// Codes 1 to 18 follow the method order of the service interface. Inserting, removing or
        /// reordering one shifts every later call onto the wrong method in the service.
        /// </summary>
        internal const int TransactionUpgradePrinter = 1;
        internal const int TransactionGetFirmwareVersion = 2;
        internal const int TransactionGetBootloaderVersion = 3;
        internal const int TransactionPrinterInit = 4;
        internal const int TransactionPrinterReset = 5;
        internal const int TransactionPrintWrapPaper = 6;
        internal const int TransactionPrintText = 7;
        internal const int TransactionPrintTextWithAttributes = 8;
        internal const int TransactionPrintColumnsTextWithAttributes = 9;
        internal const int TransactionPrintBitmap = 10;
        internal const int TransactionPrintBitmapWithAttributes = 11;
        internal const int TransactionPrintBarCode = 12;
        internal const int TransactionPrintQRCode = 13;
        internal const int TransactionSetPrinterSpeed = 14;
        internal const int TransactionSendRAWData = 15;
        /// <summary>
        /// Codes 2, 3, 16 and 17 are the only calls whose reply carries a value after the exception
        /// header. Every other call gets an empty reply body.
        /// </summary>
        internal const int TransactionPrinterTemperature = 16;
        internal const int TransactionPrinterPaper = 17;
        /// <summary>
        /// This is the highest code in use. OnTransact has one case for each of these eighteen
        /// constants.
        /// </summary>
        internal const int TransactionPrintStepWrapPaper = 18;

        /// <summary>
        /// Marshals each call into a Parcel and sends it to the service with flags 0, so the call
        /// is synchronous and waits for the reply. The write order in every method is part of the
        /// wire contract with the service.
        /// </summary>
        public class Proxy : Java.Lang.Object, IPrinterService
        {
            /// <summary>
            /// This is the service binder. The constructor sets it once, every call uses it, and
            /// the Proxy keeps no other state.
            /// </summary>
            IBinder remote;
            
            public Proxy(IBinder remote)
            {
                this.remote = remote;
            }

            /// <summary>
            /// Returns the remote binder rather than this, because the Proxy is a Java object and
            /// not a Binder.
            /// </summary>
            public IBinder AsBinder() => remote;

            /// <summary>
            /// Answers from the local constant without a round trip to the service.
            /// </summary>
            public string GetInterfaceDescriptor () => IPrinterServiceStub.descriptor;
            
            public void UpgradePrinter()
            {
                // Both parcels come from Android's pool. The finally block returns them even when
                // Transact or ReadException throws, so a failed call does not leak them.
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    // The token must be written first, because the stub's EnforceInterface reads
                    // it before any argument.
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    remote.Transact (IPrinterServiceStub.TransactionUpgradePrinter, _data, _reply, 0);
                    // ReadException turns an exception reported by the service into an exception
                    // thrown here. It must come before reading any result.
                    _reply.ReadException ();
                } 
                finally 
                {
                    // Recycling happens only after any result has been read out, because a
                    // recycled parcel must not be read again.
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public string GetFirmwareVersion()
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                // result is declared outside the try so it can be returned after finally has
                // recycled the reply. The string has already been read out by then.
                string result;
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    remote.Transact (IPrinterServiceStub.TransactionGetFirmwareVersion, _data, _reply, 0);
                    _reply.ReadException ();
                    // The string result follows the exception header, so it can only be read after
                    // ReadException.
                    result = _reply.ReadString ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
                return result;
            }

            public string GetBootloaderVersion()
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                string result;
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    remote.Transact (IPrinterServiceStub.TransactionGetBootloaderVersion, _data, _reply, 0);
                    _reply.ReadException ();
                    result = _reply.ReadString ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
                return result;
            }

            /// <summary>
            /// Sends only the token and the callback binder. The reply carries nothing beyond the
            /// exception header.
            /// </summary>
            public void PrinterInit(IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // A null callback is sent as a null binder. Otherwise the callback's own
                    // binder is passed, so the service can call back into this process.
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrinterInit, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrinterReset(IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrinterReset, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintWrapPaper(int n, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // n is passed through unchanged as an int. Its unit is defined by the service.
                    _data.WriteInt (n);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    // This uses the PrintWrapPaper code. PrintStepWrapPaper writes the same
                    // int-then-binder layout, so on the wire the two differ only by transaction
                    // code.
                    remote.Transact (IPrinterServiceStub.TransactionPrintWrapPaper, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintText(string text, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // WriteString accepts null, and the stub's ReadString returns it as null.
                    _data.WriteString (text);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintText, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintTextWithAttributes(string text, JavaDictionary attributes, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    _data.WriteString (text);
                    // The attributes go over as a Java map, so keys and values must be types a
                    // Parcel can write.
                    _data.WriteMap ((IDictionary) attributes);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintTextWithAttributes, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintColumnsTextWithAttributes(string[] text, JavaList attributes, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // WriteStringArray writes the length followed by each string, or a null marker
                    // for a null array.
                    _data.WriteStringArray (text);
                    // The attribute list is written after the column strings, in the order the
                    // service reads them. It is expected to line up with the text array entry by
                    // entry.
                    _data.WriteList ((IList) attributes);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintColumnsTextWithAttributes, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintBitmap(Bitmap bitmap, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // A 1/0 presence flag is written before the bitmap so the receiver knows
                    // whether Bitmap data follows. A null bitmap is sent as just the 0.
                    if (bitmap != null)
                    {
                        _data.WriteInt (1);
                        // WriteToParcel with flags 0 appends the bitmap directly after the 1 flag,
                        // where the stub's Bitmap.Creator reads it back.
                        bitmap.WriteToParcel (_data, 0);
                    }
                    else
                    {
                        _data.WriteInt (0);
                    }
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintBitmap, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            /// <summary>
            /// Writes the token, the bitmap block, the map and the callback, in exactly the
            /// sequence the stub's matching case reads them.
            /// </summary>
            public void PrintBitmapWithAttributes(Bitmap bitmap, JavaDictionary attributes, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    if (bitmap != null)
                    {
                        _data.WriteInt (1);
                        bitmap.WriteToParcel (_data, 0);
                    }
                    else
                    {
                        _data.WriteInt (0);
                    }
                    // The map comes after the bitmap block, matching the service's read order.
                    _data.WriteMap ((IDictionary) attributes);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintBitmapWithAttributes, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintBarCode(string content, int align, int width, int height, bool showContent, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // The four values go out in parameter order, which is also the order the stub
                    // reads them.
                    _data.WriteString (content);
                    _data.WriteInt (align);
                    _data.WriteInt (width);
                    _data.WriteInt (height);
                    // showContent travels as an int, 1 for true and 0 for false.
                    _data.WriteInt (showContent ? 1 : 0);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintBarCode, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void PrintQRCode(string text, int align, int size, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // text, align and size are written in parameter order. Swapping align and size
                    // here would still parse, since both are ints, but each value would land in
                    // the other's slot.
                    _data.WriteString (text);
                    _data.WriteInt (align);
                    _data.WriteInt (size);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintQRCode, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void SetPrinterSpeed(int level, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // level is sent unchanged, and its allowed range is decided by the service.
                    _data.WriteInt (level);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionSetPrinterSpeed, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void SendRAWData(byte[] data, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // The raw bytes are passed through as-is, and the service sends them to the
                    // printer. A null array is written as a Parcel null array.
                    _data.WriteByteArray (data);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionSendRAWData, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public int PrinterTemperature(IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                // result is held outside the try so the int can be returned after the reply has
                // been recycled.
                int result;
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrinterTemperature, _data, _reply, 0);
                    _reply.ReadException ();
                    // The temperature int is read only after the exception header, following the
                    // same order the stub writes.
                    result = _reply.ReadInt ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
                return result;
            }

            public bool PrinterPaper(IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                bool result;
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // The callback binder is the only argument. The reply brings back the header
                    // and then one int flag.
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrinterPaper, _data, _reply, 0);
                    _reply.ReadException ();
                    // Any non-zero reply reads as true. The service sends 1 or 0.
                    result = 0 != _reply.ReadInt ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
                return result;
            }

            public void PrintStepWrapPaper(int n, IPrinterCallback callback)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterServiceStub.descriptor);
                    // n is written before the callback, the same layout as PrintWrapPaper, but
                    // under TransactionPrintStepWrapPaper.
                    _data.WriteInt (n);
                    _data.WriteStrongBinder (callback != null ? ((IInterface) callback).AsBinder () : null);
                    remote.Transact (IPrinterServiceStub.TransactionPrintStepWrapPaper, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }
        }
    }
}
