// Stand-in for Android.Bluetooth: the device's adapter with one bonded ESC/POS printer and its RFCOMM socket.
using Device = AndroidStandIn.Device;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>The printer paired with this device.</summary>
        internal static readonly BluetoothDevice BondedPrinter = new("MPT-II", "00:11:22:33:44:55");

        public static BluetoothAdapter DefaultAdapter { get; } = new();

        public bool IsEnabled { get; private set; } = true;
        public bool Enable() => IsEnabled = true;
        public bool CancelDiscovery() => true;
        public ICollection<BluetoothDevice> BondedDevices => new[] { BondedPrinter };

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !System.Text.RegularExpressions.Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            return address == BondedPrinter.Address ? BondedPrinter : new BluetoothDevice(null, address);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name, string address) { Name = name; Address = address; }
        public string Name { get; }
        public string Address { get; }

        /// <summary>
        /// The UUID is ignored here, while Android uses it to find the service on the remote
        /// device.
        /// </summary>
        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new(this);
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new(this);
    }

    /// <summary>RFCOMM link to the printer: what is written goes to an ESC/POS recorder (see EscPosPrinter).</summary>
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;
        EscPosPrinter printer;

        internal BluetoothSocket(BluetoothDevice device) { this.device = device; }

        public bool IsConnected => printer != null;
        /// <summary>
        /// Before Connect or after Close these throw IOException here, while Android still returns
        /// the streams and using them then fails.
        /// </summary>
        public Stream OutputStream => printer?.Output ?? throw new Java.IO.IOException("bt socket closed");
        public Stream InputStream => printer?.Input ?? throw new Java.IO.IOException("bt socket closed");

        public void Connect()
        {
            if (device != BluetoothAdapter.BondedPrinter)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            // a printer that is off (or out of paper) does not answer the RFCOMM connect
            if (Device.PaperOut) throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            printer = new EscPosPrinter(device);
            Device.Log($"bluetooth: connected to {device.Name} ({device.Address})");
        }

        public Task ConnectAsync() => Task.Run(Connect);

        public void Close()
        {
            if (printer == null) return;
            printer.Close();
            printer = null;
            Device.Log($"bluetooth: disconnected from {device.Name} ({device.Address})");
        }

        protected override void Dispose(bool disposing) => Close();
    }
}
