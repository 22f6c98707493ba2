// Stand-in for ZXing.Net.MAUI's option and result types (namespace ZXing.Net.Maui).
namespace ZXing.Net.Maui;

public enum CameraLocation { Rear, Front }

[Flags]
public enum BarcodeFormat { QrCode = 1 }

public class BarcodeReaderOptions
{
    public bool AutoRotate { get; set; }
    public bool TryHarder { get; set; }
    public bool Multiple { get; set; }
    public BarcodeFormat Formats { get; set; } = BarcodeFormat.QrCode;
}

public class BarcodeResult
{
    public string Value { get; init; }
    public BarcodeFormat Format { get; init; }
}

public class BarcodeDetectionEventArgs : EventArgs
{
    public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;
    public BarcodeResult[] Results { get; }
}
