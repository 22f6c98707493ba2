// Stand-in for Android.Telephony.TelephonyManager: the device has no SIM card (it works on Wi-Fi).
namespace Android.Telephony
{
    public sealed class TelephonyManager : Java.Lang.Object
    {
        public string SimSerialNumber => null;
    }
}
