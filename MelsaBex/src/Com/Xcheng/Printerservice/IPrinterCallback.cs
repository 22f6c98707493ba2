// IPrinterCallback.cs

using System;
using Android.OS;
using Java.Interop;

using AndroidString = Java.Lang.String;

namespace Com.Xcheng.Printerservice
{
    public partial interface IPrinterCallback : IInterface
    {
    }

    /// <summary>
    /// A subclass implements the four abstract callbacks. OnTransact decodes each incoming
    /// transaction and calls the matching method, and AsInterface decides whether a caller gets a
    /// local object or a Proxy.
    /// </summary>
    public abstract class IPrinterCallbackStub : Binder, IInterface, IPrinterCallback
    {
        /// <summary>
        /// The interface token is written by Proxy and checked by EnforceInterface in OnTransact,
        /// so both ends must use exactly this string or the check rejects the call.
        /// </summary>
        const string descriptor = "com.xcheng.printerservice.IPrinterCallback";

        public abstract void OnException(int code, string msg);
        public abstract void OnLength(long current, long total);
        public abstract void OnRealLength(double realCurrent, double realTotal);
        public abstract void OnComplete();
        
        public IPrinterCallbackStub()
        {
            // Registering this object under the descriptor lets QueryLocalInterface in the same
            // process return it, so AsInterface can hand it back directly without building a
            // Proxy.
            AttachInterface(this, descriptor);
        }

        /// <summary>
        /// Returns null for a null binder. If the binder yields a local interface that implements
        /// IPrinterCallback, it returns that object, so calls stay plain method calls. Otherwise it
        /// wraps the binder in a Proxy that turns each call into a transaction.
        /// </summary>
        public static IPrinterCallback AsInterface(IBinder obj)
        {
            if (obj == null)
            {
                return null;
            }

            IInterface iin = obj.QueryLocalInterface(descriptor);

            if (iin != null && iin is IPrinterCallback)
            {
                return (IPrinterCallback) iin;
            }

            return new IPrinterCallbackStub.Proxy(obj);
        }

        public IBinder AsBinder() => this;

        /// <summary>
        /// Each case checks the token, then reads the arguments in the same order Proxy writes
        /// them. For example, OnLength reads current and then total. It then calls the method and
        /// returns true without writing anything to reply.
        /// </summary>
        protected override bool OnTransact (int code, Parcel data, Parcel reply, int flags)
        {
            switch (code)
            {
            case TransactionOnException:
                {
                    data.EnforceInterface(descriptor);
                    int arg0 = 0;
                    arg0 = data.ReadInt();
                    string arg1 = null;
                    arg1 = data.ReadString();
                    this.OnException(arg0, arg1);
                    return true;
                }
            
            case TransactionOnLength:
                {
                    data.EnforceInterface(descriptor);
                    long arg0 = 0L;
                    arg0 = data.ReadLong();
                    long arg1 = 0L;
                    arg1 = data.ReadLong();
                    this.OnLength(arg0, arg1);
                    return true;
                }
            
            case TransactionOnRealLength:
                {
                    data.EnforceInterface(descriptor);
                    double arg0 = 0;
                    arg0 = data.ReadDouble();
                    double arg1 = 0;
                    arg1 = data.ReadDouble();
                    this.OnRealLength(arg0, arg1);
                    return true;
                }
            
            case TransactionOnComplete:
                {
                    data.EnforceInterface(descriptor);
                    this.OnComplete();
                    return true;
                }

            default:
                {
                    // A transaction with this code is answered by writing the descriptor into
                    // reply, so a caller can ask which interface this binder serves. Any other
                    // unknown code breaks out of the switch.
                    if (code == 1598968902)
                    {
                        reply.WriteString(descriptor);
                        return true;
                    }
                    break;
                }
            }

            // Codes not handled above fall through to Binder's default handling.
            return base.OnTransact (code, data, reply, flags);
        }

        /// <summary>
        /// These numbers are shared by Proxy and OnTransact. Renumbering one side without the other
        /// sends calls to the wrong case or to the base handler.
        /// </summary>
        internal const int TransactionOnException = 1;
        internal const int TransactionOnLength = 2;
        internal const int TransactionOnRealLength = 3;
        internal const int TransactionOnComplete = 4;

        /// <summary>
        /// Caller-side wrapper around a binder that AsInterface could not resolve locally. Each
        /// method packs the token and its arguments into a parcel, sends it, and then checks the
        /// reply for an exception reported by the other side.
        /// </summary>
        public class Proxy : Java.Lang.Object, IPrinterCallback
        {
            IBinder remote;
            
            public Proxy(IBinder remote)
            {
                this.remote = remote;
            }

            public IBinder AsBinder() => remote;

            public string GetInterfaceDescriptor () => IPrinterCallbackStub.descriptor;
            
            public void OnException(int code, string msg)
            {
                // Both parcels come from the pool and are recycled in finally, even when Transact
                // or ReadException throws.
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterCallbackStub.descriptor);
                    _data.WriteInt (code);
                    _data.WriteString (msg);
                    // Flags value 0 makes the call wait for the other side to finish handling the
                    // transaction before returning.
                    remote.Transact (IPrinterCallbackStub.TransactionOnException, _data, _reply, 0);
                    // Rethrows here any exception that the receiving side recorded in the reply.
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void OnLength(long current, long total)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterCallbackStub.descriptor);
                    // The write order, current and then total, must match the reads in the
                    // OnLength case of OnTransact.
                    _data.WriteLong (current);
                    _data.WriteLong (total);
                    remote.Transact (IPrinterCallbackStub.TransactionOnLength, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void OnRealLength(double realCurrent, double realTotal)
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterCallbackStub.descriptor);
                    // The two doubles are written in the order that the OnRealLength case reads
                    // them back.
                    _data.WriteDouble (realCurrent);
                    _data.WriteDouble (realTotal);
                    remote.Transact (IPrinterCallbackStub.TransactionOnRealLength, _data, _reply, 0);
                    _reply.ReadException ();
                } 
                finally 
                {
                    _reply.Recycle ();
                    _data.Recycle ();
                }
            }

            public void OnComplete()
            {
                Parcel _data = Parcel.Obtain();
                Parcel _reply = Parcel.Obtain();
                try 
                {
                    _data.WriteInterfaceToken (IPrinterCallbackStub.descriptor);
                    // OnComplete carries only the interface token and no arguments.
                    remote.Transact (IPrinterCallbackStub.TransactionOnComplete, _data, _reply, 0);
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
