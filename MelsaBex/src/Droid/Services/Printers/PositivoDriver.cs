/*
 * Prints bitmaps through an on-device print service reached by Android service binding.
 * ConnectAsync starts and binds the service. PrinterConnection's callback then stores the binder
 * interface and completes the pending _initTask, which ConnectAsync waits on for up to five
 * seconds. PrintBitmap connects if needed, initialises the printer, and scales and thresholds the
 * image to 384 pixels wide on a worker thread. It then sends the image in slices of up to 1024
 * rows with fixed pauses and a blank strip at the end. Each call into the service is skipped
 * unless _isXcheng is true, which only a successful bind request sets.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Com.Xcheng.Printerservice;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using static MelsaBex.Model.ConfigModel;
using MelsaBex.Shared;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using String = Java.Lang.String; // Essencial para evitar conflito com System.String
using Rect = Android.Graphics.Rect;
using Paint = Android.Graphics.Paint;

namespace MelsaBex.Droid.Services.Printers;

public class PositivoDriver
{
    private const string TAG = "Positivo_Driver";
    /// <summary>
    /// Attribute keys sent with each bitmap; PrintBitmap always passes align 1 with both margins
    /// set to 0.
    /// </summary>
    public const string KEY_ALIGN = "key_attributes_align";
    public const string KEY_MARGINLEFT = "key_attributes_marginleft";
    public const string KEY_MARGINRIGHT = "key_attributes_marginright";

    private const int PRINTER_WIDTH = 384;
    /// <summary>
    /// Tallest slice sent in one service call, so a 2500-row image goes out as 1024, 1024 and 452
    /// rows.
    /// </summary>
    private const int CHUNK_SIZE_HEIGHT = 1024;
    private const int CHUNK_DELAY_MS = 100;
    /// <summary>
    /// Height of the white strip printed after the image.
    /// </summary>
    private const int FEED_HEIGHT_PX = 50;

    private readonly Context _context;
    /// <summary>
    /// Null until the service connects and again after it disconnects; both IsReady and the
    /// shortcut in ConnectAsync test it.
    /// </summary>
    private IPrinterService _printerService;
    private bool _isXcheng;
    private readonly PrinterConnection _connection;
    private readonly PrinterCallback _callback;
    private readonly PrinterModelDevice _modelDevice;

    /// <summary>
    /// Completed with true or false by PrinterConnection; it is replaced on each connect attempt
    /// and cleared on disconnect.
    /// </summary>
    private TaskCompletionSource<bool>? _initTask;

    public event System.EventHandler ServiceConnected;
    
    public bool IsReady => _printerService != null;

    public PositivoDriver(Context context, PrinterModelDevice modelDevice)
    {
        // Starting and binding use the application context rather than the context argument.
        _context = Android.App.Application.Context;
        _connection = new PrinterConnection(this);
        _callback = new PrinterCallback();
        _modelDevice = modelDevice;
    }

    public async Task OnPrinterStart()
    {
        await ConnectAsync();
    }

    public async Task<bool> ConnectAsync()
    {
        if (_printerService != null) return true;

        // A fresh source is made for this attempt; OnServiceConnected completes whichever source
        // is current when it fires.
        _initTask = new TaskCompletionSource<bool>();
        var started = false;

        // Pacote 'com.xcheng.printerservice'
        if (TryConnect("com.xcheng.printerservice", "com.xcheng.printerservice.IPrinterService"))
        {
            _isXcheng = true;
            started = true;
        }
        
        if (!started)
        {
            return false;
        }

        // Waits for whichever comes first, the bind result or 5000 ms. On timeout _initTask stays
        // set and a late connection still fills _printerService, so a later call returns true at
        // once.
        var task = await Task.WhenAny(_initTask.Task, Task.Delay(5000));
        if (task == _initTask.Task)
        {
            return await _initTask.Task;
        }
        
        LogMessages.ReportPrinterError(new Exception("Timeout ao conectar no serviço de impressão."), _modelDevice);
        return false;
    }

    private bool TryConnect(string packageName, string actionName)
    {
        try
        {
            var intent = new Intent();
            intent.SetPackage(packageName);
            intent.SetAction(actionName);

            // StartService keeps the service running beyond the binding. BindService with
            // AutoCreate then returns whether the bind was requested, not whether it has
            // completed.
            _context.StartService(intent);

            return _context.BindService(intent, _connection, Bind.AutoCreate);
        }
        catch (Exception e)
        {
            LogMessages.ReportPrinterError(e, _modelDevice);
            return false;
        }
    }

    public void PrinterInit()
    {
        // Skipped when not connected; errors from the service are logged, not thrown.
        if (_printerService == null) return;
        try
        {
            if (_isXcheng) _printerService.PrinterInit(_callback);
        }
        catch (Exception ex)
        {
            LogMessages.ReportPrinterError(ex, _modelDevice);
        }
    }

    public async Task<bool> PrintBitmap(Bitmap inputBitmap)
    {
        if (_printerService == null)
        {
            Log.Warn(TAG, "Serviço nulo, tentando conectar antes de imprimir...");
            // Connects on demand, and a failed or timed-out connect aborts the print. The
            // null-bitmap check only runs after this.
            if (!await ConnectAsync())
            {
                Log.Error(TAG, "Abortando impressão: Não foi possível conectar ao serviço.");
                return false;
            }
        }

        if (inputBitmap == null) return false;

        Bitmap finalBitmap = null;

        try
        {
            // Init is followed by a fixed 500 ms pause before any data is sent, because nothing
            // waits on the callback.
            PrinterInit();
            await Task.Delay(500);

            // ProcessBitmapSafe always returns a new bitmap, so the finally block recycles this
            // copy and never the input.
            finalBitmap = await Task.Run(() =>
            {
                return ProcessBitmapSafe(inputBitmap);
            });

            if (finalBitmap == null) return false;

            var safeAttributes = new Dictionary<string, int>
            {
                { KEY_ALIGN, 1 },
                { KEY_MARGINLEFT, 0 },
                { KEY_MARGINRIGHT, 0 }
            };

            var width = finalBitmap.Width;
            var height = finalBitmap.Height;

            // Loop de Chunks
            for (var y = 0; y < height;)
            {
                var currentChunkHeight = System.Math.Min(CHUNK_SIZE_HEIGHT, height - y);
                
                using (var chunkBitmap = Bitmap.CreateBitmap(width, currentChunkHeight, Bitmap.Config.Argb8888))
                {
                    chunkBitmap.Density = 160;
                    var canvas = new Canvas(chunkBitmap);
                    // Copies rows y to y + height of the processed image, one to one, into a slice
                    // bitmap of the same width.
                    canvas.DrawBitmap(finalBitmap, new Rect(0, y, width, y + currentChunkHeight), new Rect(0, 0, width, currentChunkHeight), null);
                    // Completion is not awaited because _callback ignores it, so only the
                    // following 100 ms pause separates slices.
                    SendToPrinterInternal(chunkBitmap, safeAttributes);
                }

                y += currentChunkHeight;
                await Task.Delay(CHUNK_DELAY_MS);
            }

            // Avanço de papel final (Mantém a segurança dos 50px)
            using (var feedBitmap = Bitmap.CreateBitmap(PRINTER_WIDTH, FEED_HEIGHT_PX, Bitmap.Config.Argb8888))
            {
                feedBitmap.Density = 160;
                var c = new Canvas(feedBitmap);
                // Paper is advanced by printing a blank 384×50 bitmap, since only bitmaps are sent
                // to the service.
                c.DrawColor(Android.Graphics.Color.White);
                SendToPrinterInternal(feedBitmap, safeAttributes);
            }

            await Task.Delay(300);
            return true;
        }
        catch (Exception ex)
        {
            // Any failure, including those rethrown by SendToPrinterInternal, is logged and turned
            // into false; nothing propagates to the caller.
            LogMessages.ReportPrinterError(ex, _modelDevice);
            return false;
        }
        finally
        {
            if (finalBitmap != null && finalBitmap != inputBitmap)
            {
                finalBitmap.Recycle();
                finalBitmap.Dispose();
            }
            // A full garbage collection runs after every print, whether it succeeded or failed.
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Scales to 384 wide, keeping the aspect ratio, and thresholds to pure black and white in a
    /// single draw; for example, 576×1500 becomes 384×1000.
    /// </summary>
    private Bitmap? ProcessBitmapSafe(Bitmap original)
    {
        // 1. Redimensiona (Scale)
        var newHeight = (int)(original.Height * ((float)PRINTER_WIDTH / original.Width));
        var resized = Bitmap.CreateBitmap(PRINTER_WIDTH, newHeight, Bitmap.Config.Argb8888);
        resized.Density = 160;
        
        var canvas = new Canvas(resized);
        // Filling with white first makes transparent source pixels come out white.
        canvas.DrawColor(Android.Graphics.Color.White);

        // 2. Filtro Cinza e Threshold
        var matrix = new ColorMatrix();
        // Saturation 0 turns colour into grey before the threshold matrix runs.
        matrix.SetSaturation(0);
        var scale = 255f;
        // Each channel is multiplied by 255 and shifted by -128*255, so values at or below 128
        // clamp to 0 and higher ones to 255, leaving pure black or white. PostConcat applies this
        // after the saturation matrix, so the threshold works on the grey value.
        var translate = -128f * scale;
        
        matrix.PostConcat(new ColorMatrix(new float[] {
            scale, 0, 0, 0, translate,
            0, scale, 0, 0, translate,
            0, 0, scale, 0, translate,
            0, 0, 0, 1, 0
        }));

        var paint = new Paint();
        // The colour filter applies while the scaled image is drawn, so scaling and thresholding
        // happen in one pass.
        paint.SetColorFilter(new ColorMatrixColorFilter(matrix));
        
        var source = new Rect(0, 0, original.Width, original.Height);
        var dest = new Rect(0, 0, PRINTER_WIDTH, newHeight);
        
        canvas.DrawBitmap(original, source, dest, paint);
        
        return resized;
    }

    private void SendToPrinterInternal(Bitmap bitmap, IDictionary<string, int> attributes)
    {
        try
        {
            // Copied into a JavaDictionary so the attributes can cross to the Java service
            // interface; null attributes fall back to the same centred, zero-margin values that
            // PrintBitmap uses.
            var jAttrs = new JavaDictionary<string, int>();

            if (attributes != null)
            {
                foreach (var item in attributes)
                {
                    jAttrs.Add(item.Key, item.Value);
                }
            }
            else
            {
                jAttrs.Add(KEY_ALIGN, 1);
                jAttrs.Add(KEY_MARGINLEFT, 0);
                jAttrs.Add(KEY_MARGINRIGHT, 0);
            }

            if (_isXcheng)
            {
                _printerService.PrintBitmapWithAttributes(bitmap, jAttrs, _callback);
            }
        }
        catch (Exception ex)
        {
            LogMessages.ReportPrinterError(ex, _modelDevice);
            // Rethrown after logging, so one failed slice ends the whole print in PrintBitmap.
            throw;
        }
    }

    class PrinterConnection : Object, IServiceConnection
    {
        private readonly PositivoDriver _driver;
        public PrinterConnection(PositivoDriver driver) => _driver = driver;

        public void OnServiceConnected(ComponentName n, IBinder s)
        {
            Log.Info(TAG, "Serviço Conectado!");
            try
            {
                // The typed interface is stored only on the xcheng path; TrySetResult does not
                // throw if the attempt was already completed.
                if (_driver._isXcheng) _driver._printerService = IPrinterServiceStub.AsInterface(s);
                _driver._initTask?.TrySetResult(true);
            }
            catch (Exception ex)
            {
                LogMessages.ReportPrinterError(ex, _driver._modelDevice);
                _driver._initTask?.TrySetResult(false);
            }
        }

        public void OnServiceDisconnected(ComponentName n)
        {
            Log.Info(TAG, "Serviço Desconectado.");
            // Clearing both fields makes IsReady false, so the next PrintBitmap reconnects.
            _driver._printerService = null;
            _driver._initTask = null;
        }
    }

    /// <summary>
    /// Only errors are logged; completion and length callbacks are ignored, so nothing here waits
    /// for the printer to finish.
    /// </summary>
    class PrinterCallback : IPrinterCallbackStub
    {
        public override void OnComplete() { }
        
        public override void OnException(int c, string m)
        {
            Log.Warn(TAG, $"Err: {c}-{m}");
        }
        
        public override void OnLength(long c, long t) { }
        public override void OnRealLength(double rc, double rt) { }
    }
}
