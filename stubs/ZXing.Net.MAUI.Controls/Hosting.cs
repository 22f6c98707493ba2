// Stand-in for ZXing.Net.MAUI's builder extension and the ZXing.SkiaSharp binding namespace the app imports.
namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        // The view needs no handler here: it has no platform camera.
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}

namespace ZXing.SkiaSharp
{
    // Only gives the namespace a type, so `using ZXing.SkiaSharp;` compiles (ZXing.Net 0.16.11 has no such binding).
    internal static class NamespaceMarker { }
}
