// Stand-in for Android.Graphics (Bitmap, BitmapFactory, Canvas, Paint, Rect, ColorMatrix): drawing
// done for real with SkiaSharp, so what reaches a printer can be looked at.
using Android.OS;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        public Bitmap(SKBitmap sk) { SKBitmap = sk; }

        /// <summary>The pixels.</summary>
        public SKBitmap SKBitmap { get; private set; }
        public int Width => SKBitmap.Width;
        public int Height => SKBitmap.Height;
        public int Density { get; set; } = 160;

        public sealed class Config
        {
            Config() { }
            public static readonly Config Argb8888 = new();
        }

        public sealed class CompressFormat
        {
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
            internal SKEncodedImageFormat Format { get; }
            public static readonly CompressFormat Png = new(SKEncodedImageFormat.Png);
        }

        public static Bitmap CreateBitmap(int width, int height, Config config) =>
            new(new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)));

        public bool Compress(CompressFormat format, int quality, Stream stream) => SKBitmap.Encode(stream, format.Format, quality);

        /// <summary>
        /// The work finishes on the caller's thread before the task is returned; Xamarin's async
        /// wrapper runs it in the background.
        /// </summary>
        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) =>
            Task.FromResult(Compress(format, quality, stream));

        /// <summary>
        /// After Recycle, Width and Height throw NullReferenceException; Android's recycled bitmap
        /// still reports its size, logging a warning.
        /// </summary>
        public void Recycle() { SKBitmap?.Dispose(); SKBitmap = null; }
        /// <summary>
        /// Disposing frees the pixels as Recycle does; in Xamarin, Dispose only releases the Java
        /// peer and leaves the bitmap intact.
        /// </summary>
        protected override void Dispose(bool disposing) => Recycle();

        /// <summary>Parcels a copy of the pixels (the sender may recycle its bitmap right after).</summary>
        public void WriteToParcel(Parcel dest, int flags) => dest.WriteValue(new Bitmap(SKBitmap.Copy()) { Density = Density });

        public static ParcelableCreator Creator { get; } = new();

        public sealed class ParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source) => source.ReadValue<Bitmap>();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var sk = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return sk == null ? null : new Bitmap(sk);
        }

        public static Task<Bitmap> DecodeStreamAsync(Stream stream)
        {
            var sk = SKBitmap.Decode(stream);
            return Task.FromResult(sk == null ? null : new Bitmap(sk));
        }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        internal SKRect ToSK() => new(Left, Top, Right, Bottom);
    }

    public class ColorFilter : Java.Lang.Object
    {
        internal SKColorFilter SK { get; init; }
    }

    /// <summary>A 4x5 colour matrix, row-major, translate column in 0..255.</summary>
    public sealed class ColorMatrix : Java.Lang.Object
    {
        internal float[] Values { get; } = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

        public ColorMatrix() { }
        public ColorMatrix(float[] src) => Set(src);

        public void Set(float[] src) => Array.Copy(src, Values, 20);

        /// <summary>This matrix followed by <paramref name="post"/>: post × this, rows of 4 factors and an offset.</summary>
        public void PostConcat(ColorMatrix post)
        {
            var a = post.Values;
            var b = (float[])Values.Clone();
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 5; j++)
                    Values[i * 5 + j] = a[i * 5] * b[j] + a[i * 5 + 1] * b[5 + j] + a[i * 5 + 2] * b[10 + j] + a[i * 5 + 3] * b[15 + j]
                        + (j == 4 ? a[i * 5 + 4] : 0);
        }

        public void SetSaturation(float sat)
        {
            float i = 1 - sat, r = 0.213f * i, g = 0.715f * i, b = 0.072f * i;
            Set(new[] { r + sat, g, b, 0, 0, r, g + sat, b, 0, 0, r, g, b + sat, 0, 0, 0, 0, 0, 1, 0f });
        }
    }

    public sealed class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(ColorMatrix matrix)
        {
            // Skia wants the translate column in 0..1.
            var m = (float[])matrix.Values.Clone();
            for (var k = 4; k < 20; k += 5) m[k] /= 255f;
            SK = SKColorFilter.CreateColorMatrix(m);
        }
    }

    public class Paint : Java.Lang.Object
    {
        internal SKPaint SK { get; } = new();
        public void SetColorFilter(ColorFilter filter) => SK.ColorFilter = filter?.SK;
    }

    public sealed class Canvas : Java.Lang.Object
    {
        readonly SKCanvas canvas;
        public Canvas(Bitmap bitmap) { canvas = new SKCanvas(bitmap.SKBitmap); }

        public void DrawColor(Color color)
        {
            // Pixels are replaced outright (Src), so a translucent colour leaves translucent
            // pixels; Android's DrawColor blends with source-over.
            canvas.DrawColor(new SKColor((uint)color.ToArgb()), SKBlendMode.Src);
            canvas.Flush();
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            var srcRect = src?.ToSK() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height);
            canvas.DrawBitmap(bitmap.SKBitmap, srcRect, dst.ToSK(), paint?.SK);
            canvas.Flush();
        }

        protected override void Dispose(bool disposing) => canvas.Dispose();
    }
}
