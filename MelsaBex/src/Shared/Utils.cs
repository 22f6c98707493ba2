/*
 * Helpers for pages that draw previews onto SkiaSharp canvases and choose which output buttons to
 * show. CheckFontSize and GetTextSizes pick text sizes from the screen width. PVar carries the
 * paints, canvases and bitmaps of one render, and its static members hold state shared by every
 * render: the vertical cursor yIndex, the fonts, the footer and the Base64 logo.
 * VerifyLogoTrainingAndHeader draws the top of a preview by chaining CheckPrintLogo, DrawText,
 * PrintHeader and DrawLine, and returns the running y position to the caller. The button helpers
 * check for installed WhatsApp packages and the printer pairing flag.
 */
using System.Runtime.InteropServices;
using System.Text;
using Android.Content.Res;
using Android.OS;
using MelsaBex.Model;
using MelsaBex.Services;
using MelsaBex.ViewModel;
using Microsoft.Maui.Devices;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using Microsoft.Maui.Hosting;

namespace MelsaBex.Shared;

public class Utils:ViewModelBase,IDisposable
{
    /// <summary>
    /// Instance fields belong to each copy of the struct, so a copy passed by value still shares
    /// the canvas and bitmap objects it references. The static fields are set up once, when the
    /// type is first used, and every caller shares them. This includes the yIndex cursor that
    /// DrawLine and GetEmd move forward.
    /// </summary>
    public struct PVar
    {
        public int titleTextSize;
        public int textSize;
        public int yIndexSize;
        public int fontSize;
        public int subFontSize;
        public SKPaint textPaint;
        public SKPaint titleTextPaint;
        public static float yIndex=40;
        public static float yIndexEnd = 40;
        public static SKTypeface font =GetNKFont();
        public static SKTypeface boldFont = GetNKFont(true);
        public static DisplayInfo screenSize = DeviceDisplay.MainDisplayInfo;
        public SKCanvas bitmapCanvas;
        public SKCanvas printBitmapCanvas;
        public SKRect bounds;
        public SKBitmap bmp;
        public SKBitmap bmpEnd;
        public SKBitmap printBmp;
        public SKSurface surface;
        public SKData bmpData;
        private byte[] surfaceData;
        public static List<FooterModel> footer = new FooterModel().Get();
        public byte[] SurfaceData { readonly get => surfaceData;
            set => surfaceData = value;
        }

        /// <summary>
        /// Holds Base64 text, which VerifyLogoTrainingAndHeader decodes into the image bytes it
        /// passes to CheckPrintLogo.
        /// </summary>
        public static string logo =  new LogoModel().GetLogoData();
    }
    public enum PreviewTypeEnum{
        PREVIEW_GAME,
        PREVIEW_REPORTS,
        PREVIEW_CANCEL,
        PREVIEW_LANC
    }
    public static string BtnEnabled { get; set; }
    
    public static bool IsPreview { get; set; } =false;
    protected  Task PushAsync(Page page,bool animated=true) => SafeNavigation.PushAsync(page, animated);
   

    /// <summary>
    /// Loads the regular or bold font from the app assets and returns null if Skia cannot read the
    /// stream.
    /// </summary>
    public static SKTypeface GetNKFont(bool isBold=false)
        {
            AssetManager assetManager = Android.App.Application.Context.Assets;
            String fontPath = isBold?"Fonts/NK57BD.ttf":"Fonts/NK57.ttf";
            try{
            // The asset is copied into a MemoryStream and rewound to position 0, so FromStream
            // reads the whole font from its first byte.
            using (Stream fontStream = assetManager.Open(fontPath)){
                using MemoryStream memoryStream = new MemoryStream();
                fontStream.CopyTo(memoryStream);
                memoryStream.Flush();
                memoryStream.Position = 0;
                return SKTypeface.FromStream(memoryStream);
            }
            }
            finally
            {
                assetManager?.Dispose();
                fontPath = null;
            }
        }
    
    public void DisableButtons(Button btnImprimir, Button btnWhatsapp)
    {
        btnImprimir.IsEnabled = btnImprimir.IsVisible = btnWhatsapp.IsEnabled = btnWhatsapp.IsVisible = false;
    }
    /// <summary>
    /// Probes com.whatsapp first, then com.whatsapp.w4b. The result is "both" when a WhatsApp
    /// package is found and a printer is paired, "whatsapp" when only a package is found, and
    /// "printer" when neither package exists. In the "printer" case only the WhatsApp button is
    /// hidden, and the printer button's state is left as it was.
    /// </summary>
    public string EnableDisableButtons(Button wppButton, Button printerButton)
    {
        try
        {
            var pm = Android.App.Application.Context.PackageManager;
            pm.GetPackageInfo("com.whatsapp", 0);
            wppButton.IsVisible = wppButton.IsEnabled  = true;
            if (App.isPrinterPaired)
            {
                printerButton.IsVisible = printerButton.IsEnabled  = true;
                return "both";
            }
            else
            {
                printerButton.IsVisible = printerButton.IsEnabled  = false;
                return "whatsapp";
            }

        }
        catch (Android.Content.PM.PackageManager.NameNotFoundException e)
        {
            try
            {
                var pm = Android.App.Application.Context.PackageManager;
                pm.GetPackageInfo("com.whatsapp.w4b", 0);
                wppButton.IsVisible = wppButton.IsEnabled  = true;
                if (App.isPrinterPaired)
                {
                    printerButton.IsVisible = printerButton.IsEnabled  = true;
                    return "both";
                }
                else
                {
                    printerButton.IsVisible = printerButton.IsEnabled  = false;
                    return "whatsapp";
                }
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
                wppButton.IsVisible = wppButton.IsEnabled = false;
                return "printer";
            }
        }
    }
    /// <summary>
    /// Exactly one of the two stacks ends up visible and enabled: the action buttons after two
    /// tickets are printed, otherwise the back stack.
    /// </summary>
    public void SwitchButtonsVisibility(StackLayout stackBtns,StackLayout stackBack,bool isPrintedTwoTickets)
    {
        if (isPrintedTwoTickets)
        {
            stackBtns.IsVisible = stackBtns.IsEnabled = true;
            stackBack.IsVisible = stackBack.IsEnabled = false;
        }
        else
        {
            stackBtns.IsVisible = stackBtns.IsEnabled = false;
            stackBack.IsVisible = stackBack.IsEnabled = true;
        }
    }

    /// <summary>
    /// Returns the configured header text only when header printing is switched on, so callers can
    /// treat an empty string as "no header".
    /// </summary>
    public string PrintHeader()
    {
        if (frame.config.PrintHeader) return frame.config.Headers;
        return string.Empty;
    }
    /// <summary>
    /// Draws at the shared static PVar.yIndex, not at a y value passed in, and then moves that
    /// cursor down by 60. The lineTextPaint argument is only replaced locally, so the caller's
    /// paint is not changed.
    /// </summary>
    public  void DrawLine(SKPaint lineTextPaint,SKColor lineColor ,float width, PVar v)
        {
            SKPaint lineStroke = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = lineColor,
                StrokeWidth = 5
            };
            lineTextPaint = lineStroke;
            using (lineStroke)
            {
                //orizontal line
                v.bitmapCanvas.DrawLine(0, PVar.yIndex, width, PVar.yIndex, lineTextPaint);
                PVar.yIndex += 60;
            }
        }

        /// <summary>
        /// Width buckets: up to 540 px gives 1, 541–1079 gives 2, 1080–1439 gives 3, and 1440 or
        /// more gives 4. The second value is the bucket minus the density truncated to an int. For
        /// example, a width of 1080 at density 2.75 gives (3, 1), and at density 3 it gives (3, 3).
        /// </summary>
        public (int,int) CheckFontSize()
        {
            DisplayInfo dInfo = DeviceDisplay.MainDisplayInfo;
            int width = (int)dInfo.Width;
            int intendedSize = width switch
            {
                <1080 when width>540 => 2,
                <1440 and >= 1080 =>3,
                >= 1440 => 4,
                _ => 1
            };
            dInfo = DeviceDisplay.MainDisplayInfo;
            if ((int)dInfo.Density == intendedSize)
            {
                return (intendedSize, intendedSize);
            }

            return (intendedSize, intendedSize - (int)DeviceDisplay.MainDisplayInfo.Density);
        }
    
        /// <summary>
        /// Returns a code string for the requested EmdType. For every listed case, a positive
        /// yIndexSize also advances the shared PVar.yIndex cursor. An unknown value returns an
        /// empty string and leaves the cursor unchanged.
        /// </summary>
        public static string GetEmd(EmdType Emd,int yIndexSize=0)
        {
            switch (Emd)
            {
                case EmdType.EMD_MIDDLE:
                    if (yIndexSize>0){PVar.yIndex += yIndexSize;}
                    return "M";
                case EmdType.EMD_LEFT:
                    if (yIndexSize>0){PVar.yIndex += yIndexSize;}
                    return "E";
                case EmdType.EMD_LEFT_RIGHT:
                    if (yIndexSize>0){PVar.yIndex += yIndexSize;}
                    return "ED";
                case EmdType.EMD_LEFT_MIDDLE:
                    if (yIndexSize>0){PVar.yIndex += yIndexSize;}
                    return "EM";
                case EmdType.EMD_MIDDLE_RIGHT:
                    if (yIndexSize>0){PVar.yIndex += yIndexSize;}
                    return "MD";
                case EmdType.EMD_ALL:
                    if (yIndexSize>0){PVar.yIndex += yIndexSize;}
                    return "EMD";
                default: return "";
            }
        }

        /// <summary>
        /// Adds the same offset to every base size: none for a resolution of 1 or less, 20 for 2,
        /// 42 for 3, and 56 for anything higher. For example, resolution 3 gives (68, 70, 56, 78,
        /// 66).
        /// </summary>
        public (int,int,int,int,int) GetTextSizes(int resolution)
        {
            int titleTextSize = 26;
            int textSize = 28;
            int yIndexSize = 14;
            int fontSize = 36;
            int subFontSize = 24;
                switch (resolution)
                {
                    case <= 1:
                        break;
                    case 2:
                        titleTextSize += 20;
                        textSize +=20;
                        yIndexSize += 20;
                        fontSize += 20;
                        subFontSize += 20;
                        break;
                    case 3:
                        titleTextSize += 42;
                        textSize +=42;
                        yIndexSize += 42;
                        fontSize += 42;
                        subFontSize += 42;
                        break;
                    default:
                        titleTextSize += 56;
                        textSize +=56;
                        yIndexSize += 56;
                        fontSize += 56;
                        subFontSize += 56;
                        break;
                }
            return (titleTextSize,textSize,yIndexSize,fontSize,subFontSize);
        }

        /// <summary>
        /// Returns (0, null) unless logo printing is on, training mode is off and bytes are
        /// present. Otherwise it doubles the decoded image in both directions and returns its
        /// height plus 10 plus yIndex. For example, a 100×50 image with yIndex 14 becomes 200×100
        /// and gives 124. The caller owns the returned bitmap and must dispose it.
        /// </summary>
        public (int,SKBitmap) CheckPrintLogo(byte[] imgBytes,int yIndex)
        {
            if (frame.config.PrintLogo && frame.config.Treino == 0) /* log and training */
            {
                if (imgBytes is not null && imgBytes.Length>0){
                var skBitmap = SKBitmap.Decode(imgBytes);
                SKBitmap resized = new SKBitmap(skBitmap.Width*2, skBitmap.Height*2, false);
                skBitmap.ScalePixels(resized, SKFilterQuality.High);
                skBitmap?.Dispose();
                skBitmap = null;

                return (resized.Height+10+yIndex,resized);
                }
                return (0,null);
            }
            return (0,null);
        }
        /// <summary>
        /// The yIndex argument is overwritten with 5, so the return value is always space + 5,
        /// whatever the caller passes. Callers add that value to their own y position.
        /// </summary>
        public float DrawText(float space, string text, float x, float y, SKPaint paint, 
             SKCanvas canvas, int yIndex =0,SKFont? font = null)
        {
            if (font is null){canvas.DrawText(text, x, y, paint);}
            else
            {
                canvas.DrawText(text, x, y, font, paint);
            }
            yIndex = 5;
            space += yIndex;
            return space;
        }

        /// <summary>
        /// Clears the surface and draws the bitmap at a fixed 20,20 offset. Any exception is logged
        /// and swallowed, so a failed paint leaves the view blank instead of crashing.
        /// </summary>
        public void OnCanvasViewPaintSurface(SKPaintSurfaceEventArgs args, SKBitmap bmp)
        {
            try
            {
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
                SKCanvas canvas = surface.Canvas;

                canvas.Clear(SKColors.Transparent);

                // Draw bitmap image.
                canvas.DrawBitmap(bitmap: bmp, x: 20, y: 20);
                surface.Canvas.Flush();
            }
            catch(Exception x)
            {
                LogMessages.WriteError(x,Resources.Strings.DebugMessages.Error_HandleBitmap,nameof(OnCanvasViewPaintSurface));
            }
        }
            
        /// <summary>
        /// The ScrollView width converts pixels to device-independent units by dividing by density.
        /// For example, 1080 px at density 3 gives 360.
        /// </summary>
        public void OnAppearing(SKCanvasView canvasView, double width)
        {
            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                WidthRequest = PVar.screenSize.Width / PVar.screenSize.Density
            };
            canvasView.WidthRequest = width;
            canvasView.Parent = scrollView;
        }

        /// <summary>
        /// Only one action runs: the WhatsApp action when Helper.CheckWhatsapp returns non-empty
        /// text, otherwise the print action.
        /// </summary>
        public void OnBackButtonPressed(Action actionWhatsapp, Action actionPrint)
        {
            if (!string.IsNullOrEmpty(Helper.CheckWhatsapp()))
            {
                actionWhatsapp.Invoke();
                return;
            }
            actionPrint.Invoke();
        }

        /// <summary>
        /// Draws the logo, then the two training-mode lines, then the header, in that order. It
        /// returns the updated y position.
        /// </summary>
        public float VerifyLogoTrainingAndHeader(SKPaint lineTextPaint, SKColor lineColor, 
            SKCanvas canvas, PVar v, float yIndex)
        {
            List<string> list = new List<string>();
            try
            {
                (int addSpace, SKBitmap resized) = CheckPrintLogo(
                    Convert.FromBase64String(PVar.logo), v.yIndexSize);

                // Disposing the resized bitmap here releases the bitmap that CheckPrintLogo
                // created.
                if (resized is not null)
                {
                    using (resized){ canvas.DrawBitmap(resized, ((float)PVar.screenSize.Width - resized.Width) / 2, 0);
                                     yIndex += addSpace;

                    }
                }

                // Each training line adds DrawText(60, ...), which is 65, to yIndex. Each line is
                // centred by subtracting the measured text midpoint from half the screen width.
                if (frame.config.Treino == 1)
                {
                    int spcTest = 60;
                    SKRect bounds = new SKRect();
                    v.textPaint.MeasureText(App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.MAQUINA_TESTE)), 
                            ref bounds);
                        yIndex += DrawText(spcTest, 
                            App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.MAQUINA_TESTE)),
                            (float)PVar.screenSize.Width / 2 - bounds.MidX,
                            yIndex,
                            v.textPaint, canvas, v.yIndexSize);
                        v.textPaint.MeasureText(App.msg.GetValueOrDefault
                                                (App.EnumOf(App.MSGS.NAO_TEM_VALOR)),
                            ref bounds);
                        yIndex += DrawText(spcTest,
                            App.msg.GetValueOrDefault(App.EnumOf(App.MSGS.NAO_TEM_VALOR)),
                            (float)PVar.screenSize.Width / 2 - bounds.MidX
                            , yIndex, v.textPaint, canvas, v.yIndexSize);
                }

                if (!string.IsNullOrEmpty(PrintHeader()))
                {
                    var header = PrintHeader();
                    // Splits the header into chunks of 30 characters. For example, a 70-character
                    // header gives chunks of 30, 30 and 10, and each chunk adds 25 to yIndex.
                    for(;!string.IsNullOrEmpty(header);header = header.Remove(0, Math.Min(30, header.Length)))
                    {
                        list.Add(header[..Math.Min(30, header.Length)]);
                    }
                    foreach (string pHeader in list)
                    {
                        yIndex += DrawText(20, pHeader, 0, yIndex, v.textPaint, canvas, v.yIndexSize);
                    }

                    // The separator is drawn at the shared PVar.yIndex and moves that cursor by
                    // 60, while the local yIndex returned to the caller moves by 40.
                    DrawLine(lineTextPaint, lineColor, (float)PVar.screenSize.Width, v);
                    yIndex += 40;
                }

                return yIndex;
            }
            finally
            {
                list?.Clear();
                list = null;
            }
        }
        #region IDisposable

        private bool disposedValue;
        private StringBuilder sb;

        /// <summary>
        /// The disposedValue flag makes repeated calls do nothing. The only resource released is
        /// the StringBuilder.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                sb?.Clear();
                sb = null;
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
}
