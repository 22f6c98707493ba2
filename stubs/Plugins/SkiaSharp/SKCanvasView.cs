// Stand-in for SkiaSharp.Views.Maui: SKCanvasView draws for real into an SKSurface and keeps the last frame.
using SkiaSharp;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        // Used when no size was requested or laid out: the device display (720x1280).
        const int FallbackWidth = 720, FallbackHeight = 1280;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>What the last InvalidateSurface drew (null before the first).</summary>
        public SKImage LastSnapshot { get; private set; }

        public void InvalidateSurface()
        {
            var info = new SKImageInfo(Pixels(WidthRequest, Width, FallbackWidth), Pixels(HeightRequest, Height, FallbackHeight));
            using var surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            var old = LastSnapshot;
            LastSnapshot = surface.Snapshot();
            old?.Dispose();
        }

        static int Pixels(double requested, double laidOut, int fallback) =>
            requested > 0 ? (int)Math.Ceiling(requested) : laidOut > 0 ? (int)Math.Ceiling(laidOut) : fallback;
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
