// Stand-in for ZXing.Net.MAUI's CameraBarcodeReaderView: the "camera" is an image file that the
// screen stand-in shows to it (ShowToCamera); the image is decoded for real with ZXing.Net + SkiaSharp.
using SkiaSharp;
using ZXing.Common;
using ZxFormat = ZXing.BarcodeFormat;

namespace ZXing.Net.Maui.Controls;

public class CameraBarcodeReaderView : View
{
    // Views created so far, weakly held, so a page that is gone drops out by itself.
    static readonly List<WeakReference<CameraBarcodeReaderView>> views = new();

    public static readonly BindableProperty IsDetectingProperty =
        BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

    public CameraBarcodeReaderView()
    {
        lock (views) views.Add(new WeakReference<CameraBarcodeReaderView>(this));
    }

    public CameraLocation CameraLocation { get; set; } = CameraLocation.Rear;
    public BarcodeReaderOptions Options { get; set; } = new();
    public bool IsDetecting { get => (bool)GetValue(IsDetectingProperty); set => SetValue(IsDetectingProperty, value); }

    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    /// <summary>
    /// Holds the image file in front of the camera: decodes it with each detecting view's options and
    /// raises BarcodesDetected on that view when something was found. Only <paramref name="view"/> when
    /// given (the one on screen), else every live detecting view. Returns the first view's results (or empty).
    /// </summary>
    public static BarcodeResult[] ShowToCamera(string imageFile, CameraBarcodeReaderView view = null)
    {
        List<CameraBarcodeReaderView> targets;
        lock (views)
        {
            views.RemoveAll(w => !w.TryGetTarget(out _));
            targets = view != null ? new() { view }
                : views.Select(w => w.TryGetTarget(out var v) ? v : null).Where(v => v != null).ToList();
        }
        using var bitmap = LoadRgba(imageFile);
        BarcodeResult[] first = null;
        foreach (var v in targets.Where(v => v.IsDetecting))
        {
            var results = Decode(bitmap, v.Options ?? new BarcodeReaderOptions());
            first ??= results;
            if (results.Length > 0)
                v.BarcodesDetected?.Invoke(v, new BarcodeDetectionEventArgs(results));
        }
        return first ?? Array.Empty<BarcodeResult>();
    }

    static SKBitmap LoadRgba(string file)
    {
        using var decoded = SKBitmap.Decode(file) ?? throw new FileNotFoundException("not an image", file);
        return decoded.Copy(SKColorType.Rgba8888);
    }

    static BarcodeResult[] Decode(SKBitmap bitmap, BarcodeReaderOptions options)
    {
        var reader = new BarcodeReaderGeneric
        {
            AutoRotate = options.AutoRotate,
            Options = new DecodingOptions { TryHarder = options.TryHarder, PossibleFormats = ToZxing(options.Formats) },
        };
        var bytes = bitmap.Bytes;
        var found = options.Multiple
            ? reader.DecodeMultiple(bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32)
            : reader.Decode(bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGBA32) is { } one ? new[] { one } : null;
        return (found ?? Array.Empty<Result>())
            .Select(r => new BarcodeResult { Value = r.Text, Format = FromZxing(r.BarcodeFormat) })
            .ToArray();
    }

    static List<ZxFormat> ToZxing(BarcodeFormat formats)
    {
        var list = new List<ZxFormat>();
        if (formats.HasFlag(BarcodeFormat.QrCode)) list.Add(ZxFormat.QR_CODE);
        return list;
    }

    static BarcodeFormat FromZxing(ZxFormat format) => format == ZxFormat.QR_CODE ? BarcodeFormat.QrCode : 0;
}
