using SkiaSharp;

namespace MelsaBex.Droid.Services;

public partial class PrinterService
{
    /// <summary>
    /// Crops the drawn ticket to its rows [0, yIndex) at the source width (yIndex capped at the canvas
    /// height): bmp2 is the full copy, bmpCutted the crop, or null when there is nothing to crop.
    /// </summary>
    void ScaleBmp(SKBitmap bmp, int SKCanvasHeight, int yIndex)
    {
        bmp2 = bmp.Copy();
        var height = Math.Min(Math.Min(yIndex, SKCanvasHeight), bmp2.Height);
        rect = new SKRectI(0, 0, bmp2.Width, height);
        bmpCutted = null;
        if (height <= 0)
            return;
        var cut = new SKBitmap(rect.Width, rect.Height);
        if (bmp2.ExtractSubset(cut, rect))
            bmpCutted = cut.Copy();
        cut.Dispose();
    }
}
