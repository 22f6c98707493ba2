using SkiaSharp;

namespace MelsaBex.Droid.Services;

public partial class PrinterService
{
    /// <summary>
    /// Crops the drawn ticket to its rows [0, yIndex) at the source width (yIndex capped at the canvas
    /// height): bmpCopy is the full copy, bmpCutted the crop, or null when there is nothing to crop.
    /// </summary>
    void ScaleBmp(SKBitmap bmp, int SKCanvasHeight, int yIndex)
    {
        bmpCopy = bmp.Copy();
        var height = Math.Min(Math.Min(yIndex, SKCanvasHeight), bmpCopy.Height);
        rect = new SKRectI(0, 0, bmpCopy.Width, height);
        bmpCutted = null;
        if (height <= 0)
            return;
        var cut = new SKBitmap(rect.Width, rect.Height);
        if (bmpCopy.ExtractSubset(cut, rect))
            bmpCutted = cut.Copy();
        cut.Dispose();
    }
}
