/*
 * Implements the Android side of the app's printer service: it renders a receipt bitmap for
 * sending through WhatsApp or the system share sheet, or for printing on a Bluetooth ESC/POS
 * printer, a Positivo device or another model handled through JavaInterop. ProcessWhatsapp and
 * ProcessPrint are the two entry points. Each first calls DeleteTicket, then has ScaleBmp prepare
 * the shared bmpCutted bitmap, then picks a path from the Android version or the configured
 * printer model. The instance holds shared state: the Bluetooth socket and drivers, the current
 * TICKET_NAME, and lists of the cache files and MediaStore URIs it created. DeleteTicket, Dispose
 * and ClearAllCachedTickets remove those files and URIs again.
 */
using MelsaBex.Droid.Services.Printers;
using System.Linq;
using System.IO;
using SkiaSharp;
using Android.Content;
using Android.Provider;
using Java.Lang;
using Java.IO;
using AndroidX.Core.Content;
using Plugin.Firebase.Crashlytics;
using static MelsaBex.MainActivity;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using MelsaBex.Services;
using MelsaBex.Shared;
using MelsaBex.Model;
using ZXing;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using static MelsaBex.Shared.Utils;
using static Android.OS.Build;

namespace MelsaBex.Droid.Services;

public partial class PrinterService: MelsaBex.Services.IPrinterService, IDisposable
{
    readonly DisplayInfo screenSize = DeviceDisplay.MainDisplayInfo;

    /// <summary>
    /// Path of the app-specific external files directory, read once when the service is
    /// constructed.
    /// </summary>
    readonly string directory = Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;

    // Arquivos temporários gerados no cache interno
    private readonly List<string> _tempPrintFiles = new List<string>();
    
    // Rastreador de arquivos no MediaStore para o cenário do Android 10+ (Intent do WA Business)
    private readonly List<Android.Net.Uri> _tempMediaStoreUris = new List<Android.Net.Uri>();

    /// <summary>
    /// Working bitmaps for the current job. ProcessPrint and ProcessWhatsapp read bmpCutted after
    /// ScaleBmp returns and dispose both in their finally blocks, so neither survives past one
    /// call.
    /// </summary>
    SKBitmap bmpCopy;
    SKBitmap bmpCutted;
    SKRectI rect;

    /// <summary>
    /// Set by Dispose(bool) so its cleanup runs at most once.
    /// </summary>
    private bool disposedValue;

    /// <summary>
    /// Name of the last WhatsApp ticket, set by ProcessWhatsapp. ShareWpp and SendToWpp build the
    /// cache path from it, and DeleteTicket uses it to find a leftover MediaStore entry.
    /// </summary>
    string TICKET_NAME;

    /// <summary>
    /// Filled by EnableBluetoothAdapter. It stays null until one of the listing or connecting paths
    /// runs that method.
    /// </summary>
    Android.Bluetooth.BluetoothAdapter bluetoothAdapter;

    /// <summary>
    /// The one RFCOMM socket shared by ConnectPrinter, GetSavedBondedDeviceAndConnectAsync and
    /// ProcessPrint. Each of them closes and disposes the old socket before opening a new one. The
    /// ESC/POS driver wraps this same socket.
    /// </summary>
    Android.Bluetooth.BluetoothSocket bluetoothSocket;

    // Adaptadores de Driver (Positivo via Wrapper SDK nativo ou Genérico Socket)
    private EscPosGenericDriver _escPosDriver;
    /// <summary>
    /// Created once by ConnectPrinter when the configured model is a Positivo printer, then reused
    /// by later print jobs.
    /// </summary>
    private PositivoDriver _positivoManager;

    #region Whatsapp

    /// <summary>
    /// Primeiro p/ salvar em Download(apenas Android > 10(29) OU Android < 10 se o app tem WRITE_STORAGE_PERMISSION)
    /// Segundo para compartilhar o arquivo no whatsapp
    /// </summary>
    public void SaveWhatsappFile(string fileName, byte[] data, string typeToSend)
    {
        // Stays null for PDFs. The final Recycle call uses ?. so it is skipped when no bitmap was
        // decoded.
        Android.Graphics.Bitmap bitmap = null;

        if (typeToSend == "png")
        {
            // PNG data is decoded into an Android bitmap so it can be re-encoded straight into the
            // MediaStore stream below.
            bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length);
        }

        Android.Net.Uri externalUri;

        Android.Content.ContentValues contentValues = new Android.Content.ContentValues();
        // Any type other than "png" is stored with the PDF MIME type.
        contentValues.Put(Android.Provider.MediaStore.IMediaColumns.MimeType, typeToSend == "png" ? "image/png" : "application/pdf");
        contentValues.Put(Android.Provider.MediaStore.IMediaColumns.DateAdded, Java.Lang.JavaSystem.CurrentTimeMillis());
        // SendWhatsappFile later finds the row by this display name, so it must match the fileName
        // passed there.
        contentValues.Put(Android.Provider.MediaStore.IMediaColumns.DisplayName, fileName ?? "");

        Android.Content.ContentResolver resolver = MainActivity.Instance.ContentResolver;
        // Inserts a row into the shared Downloads collection and gets back its content URI. If the
        // insert returns null, nothing is written and only the bitmap is recycled.
        externalUri = resolver.Insert(Android.Provider.MediaStore.Downloads.ExternalContentUri, contentValues);

        if (externalUri != null)
        {
            // Adiciona a Uri curta na lista global para o DeleteTicket apagar depois
            _tempMediaStoreUris.Add(externalUri);

            using (Stream outputStream = resolver.OpenOutputStream(externalUri))
            {
                if (typeToSend != "png")
                    outputStream.Write(data, 0, data.Length);

                if (typeToSend == "png")
                {
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, outputStream);
                }
            }

            // From Android 10 the row's pending flag is cleared after writing, so other apps can
            // see the finished file.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
            {
                contentValues.Clear();
                contentValues.Put(MediaStore.MediaColumns.IsPending, false);
                resolver.Update(externalUri, contentValues, null, null);
            }
        }
        bitmap?.Recycle();
    }

    /// <summary>
    /// Looks up the file stored by SaveWhatsappFile in Downloads by its display name, then opens
    /// WhatsApp on that file. When several rows share the name, only the first one returned is
    /// used.
    /// </summary>
    public void SendWhatsappFile(string fileName, string type, string num = "")
    {
        Android.Database.ICursor cursor = null;
        try
        {
            // Usa o ContentResolver para localizar a URI passando as aspas de proteção no filtro WHERE
            Android.Content.ContentResolver resolver = MainActivity.Instance.ContentResolver;
            // The name is passed as a selection argument bound to ?, so quotes or other characters
            // in it do not change the query.
            cursor = resolver.Query(
                Android.Provider.MediaStore.Downloads.ExternalContentUri,
                null,
                $"{Android.Provider.MediaStore.IMediaColumns.DisplayName} = ?",
                new[] { fileName ?? "" },
                null);

            if (cursor != null && cursor.MoveToFirst())
            {
                // The row ID is turned into a per-item content URI, for example Downloads/…/42 for
                // ID 42. The receiving app reads the file through that URI.
                int columnIdIndex = cursor.GetColumnIndex(Android.Provider.MediaStore.MediaColumns.Id);
                long id = cursor.GetLong(columnIdIndex);
                Android.Net.Uri uri = Android.Content.ContentUris.WithAppendedId(Android.Provider.MediaStore.Downloads.ExternalContentUri, id);

                Android.Content.Intent intentShareFile = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                intentShareFile.SetType(type == "pdf" ? "application/pdf" : "image/*");

                intentShareFile.PutExtra(Android.Content.Intent.ExtraStream, uri);

                // Informa o número no formato de WhatsApp correto
                if (!string.IsNullOrEmpty(num))
                {
                    intentShareFile.PutExtra("jid", "55" + num + "@s.whatsapp.net");
                }

                // The WhatsApp Business package is chosen only when Helper.CheckWhatsapp returns
                // "whatsappBusiness". Any other result targets the standard app.
                intentShareFile.SetPackage(Shared.Helper.CheckWhatsapp() == "whatsappBusiness" ? "com.whatsapp.w4b" : "com.whatsapp");
                // Without this flag the target app could not read the content URI.
                intentShareFile.AddFlags(ActivityFlags.GrantReadUriPermission);

                MainActivity.Instance.StartActivity(intentShareFile);
            }
            else
            {
                LogMessages.WriteError(MelsaBex.Resources.Strings.DebugMessages.Error_ImageWpp);
            }
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_ShareWpp);
        }
        finally
        {
            // The cursor is closed on every path, including when the query found nothing or an
            // exception was caught.
            cursor?.Close();
        }
    }

    /// <summary>
    /// Shares the ticket file that ProcessWhatsapp wrote to the cache directory under TICKET_NAME.
    /// It exposes the file through the app's FileProvider authority instead of a file path. The
    /// outer try has only a finally block, so exceptions thrown before StartActivity reach the
    /// caller. ProcessWhatsapp catches and logs them.
    /// </summary>
    public void ShareWpp(string num, string type)
    {
        Java.IO.File file = null;
        Intent shareIntent = null;

        try
        {
            LogMessages.WriteInfo(MelsaBex.Resources.Strings.DebugMessages.Process_Begin + $" | Sharing {type}...");

            // This depends on ProcessWhatsapp having set TICKET_NAME and written the file first.
            // Otherwise the path points to a file that does not exist.
            string imageToShare = Path.Combine(FileSystem.CacheDirectory, TICKET_NAME);

            file = new Java.IO.File(imageToShare);

            shareIntent = new Android.Content.Intent(Android.Content.Intent.ActionSend);

            if (Shared.Helper.CheckWhatsapp() == "whatsappBusiness")
            {
                shareIntent.SetPackage("com.whatsapp.w4b");
            }
            else
            {
                shareIntent.SetPackage("com.whatsapp");
            }

            shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // GetUriForFile wraps the cache file in a content URI under the named authority. The
            // matching provider declaration must cover the cache directory, or this call throws.
            shareIntent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(Android.App.Application.Context.ApplicationContext, "dorsanor.dorsanor.provider", file));

            if (!string.IsNullOrEmpty(num))
            {
                shareIntent.PutExtra("jid", "55" + num + "@s.whatsapp.net");
            }

            shareIntent.SetType(type == "pdf" ? "application/pdf" : "image/*");

            shareIntent.PutExtra("flag", "print");

            // Added as a new task because the intent is started from whatever activity MAUI
            // reports as current.
            shareIntent.AddFlags(ActivityFlags.NewTask);

            Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            try
            {
                activity.StartActivity(shareIntent);
            }
            catch (Android.Content.ActivityNotFoundException e)
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow($"Erro ao compartilhar: {e}", 2);

                LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_ActivityNotFound + " | Sharing " + type);
            }
            catch (System.Exception e)
            {
                LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_ShareWpp);
            }
        }
        finally
        {
            // The Java wrappers are disposed on every path, including after a failed start.
            file?.Dispose();
            shareIntent?.Dispose();
        }
    }

    /// <summary>
    /// Entry point for sending a receipt. It crops the bitmap through ScaleBmp, builds a PDF or
    /// PNG, and takes one of three routes by Android version. Up to Android 10 it writes to the
    /// cache and shares through FileProvider. Below Android 14 it stores the file in MediaStore
    /// Downloads and sends an intent. From Android 14 it shares through the MAUI share sheet.
    /// yIndex is used as the PDF page height.
    /// </summary>
    public async Task ProcessWhatsapp(string typeToSend, float yIndex, SKBitmap bmp, int SKCanvasHeight, string num, SKPaint textPaint = null)
    {
        Java.IO.File file = null;
        Android.Net.Uri uri = null;
        SKDocument document = null;
        SKCanvas pdfCanvas = null;
        byte[] data = null;

        // Removes the previous ticket's cache files and MediaStore rows before a new name replaces
        // TICKET_NAME. After the replacement, the name-based cleanup could no longer find the old
        // row.
        DeleteTicket();

        try
        {
            TICKET_NAME = "Ticket-" + DateTime.Now.ToString("yyMMddHHmmss") + "." + typeToSend;

            string fullpath = Path.Combine(FileSystem.CacheDirectory, TICKET_NAME);
            // Tracked before anything is written, so DeleteTicket also removes a partly written
            // file.
            _tempPrintFiles.Add(fullpath);

            LogMessages.WriteInfo(MelsaBex.Resources.Strings.DebugMessages.Process_Begin);

            ScaleBmp(bmp, SKCanvasHeight, (int)yIndex);
            // The comparison includes Android 10 itself. Android 10 therefore takes the cache-file
            // route and never reaches the MediaStore branch below.
            if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.Q)
            {
                if (typeToSend == "pdf")
                {
                    // 100 is the raster DPI given to the PDF metadata.
                    var metadata = new SKDocumentPdfMetadata(100);

                    using (document = SKDocument.CreatePdf(fullpath, metadata))
                    {
                        // The page is as wide as the cropped bitmap and yIndex tall. For example,
                        // a 384-pixel-wide crop with yIndex 900 gives a 384 by 900 page.
                        pdfCanvas = document.BeginPage(bmpCutted.Width, yIndex);

                        pdfCanvas.DrawImage(SKImage.FromBitmap(bmpCutted), 0f, 0f, textPaint);
                    }
                }
                else if (typeToSend == "png")
                {
                    using (var image = bmpCutted.Encode(SKEncodedImageFormat.Png, 100))
                    using (var stream = System.IO.File.OpenWrite(fullpath))
                        image.SaveTo(stream);
                }

                ShareWpp(num, typeToSend);
                // Returns early because the file is already shared. The finally block still
                // disposes the bitmaps.
                return;
            }

            // On newer versions the file is built in memory: a PDF through
            // ConvertBitmapToPdfByteArray, or PNG bytes otherwise.
            data = typeToSend == "pdf" ? ConvertBitmapToPdfByteArray(bmpCutted, yIndex, textPaint) : bmpCutted.Encode(SKEncodedImageFormat.Png, 100).ToArray();

            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.UpsideDownCake)
            {
                // Save must come before Send, because SendWhatsappFile finds the row by the
                // TICKET_NAME that SaveWhatsappFile just inserted.
                this.SaveWhatsappFile(TICKET_NAME, data, typeToSend);

                this.SendWhatsappFile(TICKET_NAME, typeToSend, num);
            }
            else
                await SendToWpp(data);
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_ProcessWpp);
        }
        finally
        {
            // Cleanup depends on the type. For "pdf" or "png" the bitmaps are disposed, and any
            // other type value leaves them alone.
            if (typeToSend == "pdf")
            {
                bmpCopy?.Dispose();

                bmpCutted?.Dispose();

                file?.Dispose();
                uri?.Dispose();

                document?.Dispose();

                pdfCanvas?.Dispose();
            }
            else if (typeToSend == "png")
            {
                bmpCutted?.Dispose();

                bmpCopy?.Dispose();
            }
        }
    }

    /// <summary>
    /// Writes the bytes to the cache path that ProcessWhatsapp already added to _tempPrintFiles, so
    /// DeleteTicket will remove it. It then opens the system share sheet on that file, with no
    /// target package or number.
    /// </summary>
    private async Task SendToWpp(byte[] byteArray)
    {
        try
        {
            var fileName = Path.Combine(FileSystem.CacheDirectory, TICKET_NAME);

            System.IO.File.WriteAllBytes(fileName, byteArray);

            var shareIt = new ShareFileRequest
            {
                Title = "Enviar Comprovante",
                File = new ShareFile(fileName)
            };

            await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(shareIt);
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_ShareWpp);
        }
    }

    #endregion

    #region Print

    /// <summary>
    /// Entry point for printing. It crops the bitmap, encodes it, and dispatches on the configured
    /// model: ESC/POS or generic Bluetooth through the socket driver, Positivo through its SDK, and
    /// any other model through a PNG file handed to JavaInterop.Print. qtd is the number of copies.
    /// Returns true only when the chosen path reports success.
    /// </summary>
    public async Task<bool> ProcessPrint(SKBitmap bmp, int SKCanvasHeight, int yIndex, int requestCode, int qtd = 1, bool isLargeBmp = false)
    {
        SKData data = null;
        Stream stream = null;
        Android.Graphics.Bitmap bmpAndroid = null;

        // Old tracked files are removed first, so the cache holds at most the current job's PNG.
        DeleteTicket();

        try
        {
            LogMessages.WriteInfo(MelsaBex.Resources.Strings.DebugMessages.Process_Begin);

            // The height passed to ScaleBmp grows by 150. For example, yIndex 800 becomes 950.
            yIndex += 150;

            // ScaleBmp runs on a worker thread so a large bitmap does not block the UI thread. The
            // encoding below then reads the bmpCutted it prepared.
            await Task.Run(() => ScaleBmp(bmp, SKCanvasHeight, yIndex));

            try
            {
                data = bmpCutted.Encode(SKEncodedImageFormat.Png, 100);
            }
            catch (NullReferenceException e)
            {
                LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_NullEx);
                DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));
                return false;
            }

            stream = data.AsStream();

            // The Skia PNG is decoded into an Android bitmap because the Positivo SDK and the file
            // path both work with that type.
            bmpAndroid = await Android.Graphics.BitmapFactory.DecodeStreamAsync(stream);

            // =======================================================================
            // BLUETOOTH GENÉRICO / ESC-POS
            // =======================================================================
            if (Shared.frame.config.ModelDevice == ConfigModel.PrinterModelDevice.BLUETOOTH ||
                Shared.frame.config.ModelDevice == ConfigModel.PrinterModelDevice.ESCPOS)
            {
                // Reconnects only when there is no driver or its link dropped. An already
                // connected driver is reused without a new handshake.
                if (_escPosDriver == null || !_escPosDriver.IsConnected)
                {
                    var connectionSuccess = await GetSavedBondedDeviceAndConnectAsync(Shared.frame.config.BondedDeviceAddress);
                    if (!connectionSuccess)
                    {
                        DependencyService.Get<IUserDialogs>().SnackbarShow(MelsaBex.Resources.Strings.DebugMessages.Dialog_ConnectPrinter);
                        return false;
                    }
                }

                if (_escPosDriver != null && _escPosDriver.IsConnected)
                {
                    try
                    {
                        // Each copy is printed and then fed and cut. For example, qtd 2 sends
                        // image, cut, image, cut.
                        for (int i = 0; i < qtd; i++)
                        {
                            await _escPosDriver.PrintImageAsync(bmpCutted);
                            await _escPosDriver.FeedAndCutAsync();
                        }
                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        LogMessages.WriteError(ex, "ESC_POS: Falha crítica na comunicação durante a impressão.");
                        DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));

                        // After a communication failure the socket and driver are discarded. The
                        // next job then fails the check above and performs a fresh connection.
                        if (bluetoothSocket != null)
                        {
                            bluetoothSocket.Close();
                            bluetoothSocket.Dispose();
                            bluetoothSocket = null;
                        }

                        _escPosDriver = null;
                        return false;
                    }
                }

                // Reached when the connection attempt reported success but did not leave a
                // connected driver.
                DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));
                return false;
            }

            // =======================================================================
            // PRINTER SDK POSITIVO (INJEÇÃO DIRETA DO BITMAP)
            // =======================================================================
            else if (Shared.frame.config.ModelDevice.IsPositivoPrinter())
            {
                // The first Positivo job creates the driver through ConnectPrinter. Later jobs
                // reuse it.
                if (_positivoManager == null)
                {
                    await ConnectPrinter(null, Shared.frame.config.ModelDevice);
                }

                if (_positivoManager != null)
                {
                    try
                    {
                        // ConnectAsync is awaited on every job. Per the note in ConnectPrinter, it
                        // rebinds only if the earlier bind failed.
                        var sdkConnect = await _positivoManager.ConnectAsync();
                        if (!sdkConnect)
                        {
                            LogMessages.WriteError(new System.Exception("Timeout"), "Falha ao conectar no serviço da Positivo.");
                            DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));
                            return false;
                        }

                        for (int i = 0; i < qtd; i++)
                        {
                            // The first copy that fails stops the loop, so no further copies are
                            // tried.
                            if (!await _positivoManager.PrintBitmap(bmpAndroid))
                            {
                                DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));
                                return false;
                            }
                            // Waits 500 ms after each copy when more than one was asked for,
                            // including after the last one.
                            if (qtd > 1) await Task.Delay(500);
                        }
                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        LogMessages.WriteError(ex, "Falha ao conectar/imprimir no serviço da Positivo.");
                        DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));
                        return false;
                    }
                }
            }

            // =======================================================================
            // IMPRESSORAS TRADICIONAIS (ARQUIVO + SDK)
            // =======================================================================
            string ticketFileName = $"ticket_{DateTime.Now.Ticks}.png";
            string filePath = Path.Combine(FileSystem.CacheDirectory, ticketFileName);

            // The PNG is written to a uniquely named cache file, because JavaInterop.Print takes a
            // file path. Tick-based names avoid clashes between jobs.
            using (var fileStream = new FileStream(filePath, System.IO.FileMode.Create))
            {
                await bmpAndroid.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Png, 100, fileStream);
                fileStream.Flush();
            }
            // Tracked so the next DeleteTicket removes it.
            _tempPrintFiles.Add(filePath);

            var connection = await GetSavedBondedDeviceAndConnectAsync(Shared.frame.config.BondedDeviceAddress);
            if (!connection) return false;

            // GetRemoteDevice relies on bluetoothAdapter having been set by an earlier adapter or
            // connection step.
            var device = GetBluetoothDeviceByBondedAddress(Shared.frame.config.BondedDeviceAddress);

            if (JavaInterop.Print(device, bluetoothSocket, qtd, Android.App.Application.Context.ApplicationContext, Shared.frame.config.ModelDevice, filePath))
                return true;
            DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));
            return false;
        }
        catch (System.Exception e)
        {
            // Every unexpected failure shows the print error. Only errors that
            // IsIgnorablePrinterError does not recognise are reported through ReportPrinterError.
            // Recognised ones are only logged together with the device address.
            DependencyService.Get<IUserDialogs>().SnackbarShow(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.IMPRESSAO)));

            if (!IsIgnorablePrinterError(e))
            {
                LogMessages.ReportPrinterError(e, Shared.frame.config.ModelDevice);
            }
            else
            {
                LogMessages.WriteError(e, "Impressão abortada: " + Shared.frame.config.BondedDeviceAddress);
            }
        }
        finally
        {
            // Runs on every return path. bmpCopy and bmpCutted are set to null so the next job
            // cannot pick up disposed bitmaps.
            data?.Dispose(); data = null;
            stream?.Close(); stream?.Dispose(); stream = null;
            bmpAndroid?.Recycle(); bmpAndroid?.Dispose(); bmpAndroid = null;
            bmpCopy?.Dispose(); bmpCopy = null;
            bmpCutted?.Dispose(); bmpCutted = null;
        }

        // Reached only when an exception was caught above.
        return false;
    }

    #endregion

    #region Ticket

    /// <summary>
    /// Método que deleta o arquivo que foi gerado localmente.
    /// Faz a varredura das URIs temporárias no MediaStore e dos arquivos rastreados na lista.
    /// </summary>
    public bool DeleteTicket()
    {
        try
        {
            // 1. Limpa arquivos locais rastreados
            if (_tempPrintFiles.Any())
            {
                // Iterates over a copy of the list. Paths already gone are skipped without error.
                foreach (var path in _tempPrintFiles.ToList())
                {
                    if (System.IO.File.Exists(path))
                        System.IO.File.Delete(path);
                }
                _tempPrintFiles.Clear();
            }

            // 2. Limpa arquivos gerados de forma transparente no MediaStore durante o compartilhamento Wpp
            if (_tempMediaStoreUris.Any())
            {
                Android.Content.ContentResolver resolver = MainActivity.Instance.ContentResolver;
                foreach (var uri in _tempMediaStoreUris.ToList())
                {
                    // Each URI saved by SaveWhatsappFile is deleted through the resolver. The list
                    // is then emptied, so every URI is deleted at most once per call.
                    resolver.Delete(uri, null, null);
                }
                _tempMediaStoreUris.Clear();
            }

            // 3. Faxina de segurança: se sobrou o último comprovante no MediaStore, acha pelo nome e deleta
            if (!string.IsNullOrEmpty(TICKET_NAME) && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
            {
                Android.Content.ContentResolver resolver = MainActivity.Instance.ContentResolver;
                string selection = $"{Android.Provider.MediaStore.IMediaColumns.DisplayName} = ?";
                string[] selectionArgs = new[] { TICKET_NAME };

                resolver.Delete(Android.Provider.MediaStore.Downloads.ExternalContentUri, selection, selectionArgs);
            }

            return true;
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_DeleteTicket);
            return false;
        }
    }

    /// <summary>
    /// Limpeza de todos os comprovantes residuais.
    /// Falhas ao apagar um arquivo isolado são ignoradas para não interromper a varredura.
    /// </summary>
    public void ClearAllCachedTickets()
    {
        try
        {
            var dir = new DirectoryInfo(FileSystem.CacheDirectory);

            // 1. Faxina de Cache Interno (Comprovantes residuais não enviados)
            var ticketFiles = dir.GetFiles()
                .Where(f => f.Name.StartsWith("Ticket-", StringComparison.OrdinalIgnoreCase) ||
                            f.Name.StartsWith("ticket_", StringComparison.OrdinalIgnoreCase));

            foreach (var file in ticketFiles)
            {
                try
                {
                    file.Delete();
                    LogMessages.WriteInfo($"Faxina de inicialização (Cache): {file.Name} deletado.");
                }
                catch { } // Ignora se o arquivo estiver preso por processo anterior
            }

            // 2. Faxina de Downloads via MediaStore (Comprovantes gerados no Android 10+ que ficaram pendentes)
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
            {
                Android.Content.ContentResolver resolver = MainActivity.Instance.ContentResolver;

                string selection = $"{Android.Provider.MediaStore.IMediaColumns.DisplayName} LIKE ? OR {Android.Provider.MediaStore.IMediaColumns.DisplayName} LIKE ?";
                // In LIKE, % matches any run of characters and _ any single character, so
                // "ticket_%" also matches names with a different character in that position.
                string[] selectionArgs = new[] { "Ticket-%", "ticket_%" };

                using (Android.Database.ICursor cursor = resolver.Query(
                    Android.Provider.MediaStore.Downloads.ExternalContentUri,
                    null,
                    selection,
                    selectionArgs,
                    null))
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        do
                        {
                            // Each matched row is deleted through its own ID-based URI, one row
                            // per cursor step.
                            int columnIdIndex = cursor.GetColumnIndex(Android.Provider.MediaStore.MediaColumns.Id);
                            long id = cursor.GetLong(columnIdIndex);
                            Android.Net.Uri uri = Android.Content.ContentUris.WithAppendedId(Android.Provider.MediaStore.Downloads.ExternalContentUri, id);

                            resolver.Delete(uri, null, null);
                            LogMessages.WriteInfo($"Faxina de inicialização (MediaStore): ID {id} deletado.");
                        }
                        while (cursor.MoveToNext());
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, "ClearAll error");
        }
    }

    #endregion

    #region Bluetooth Printer

    /// <summary>
    /// DEVOLVE LISTA DE BLUETOOTH PÁREADOS
    /// </summary>
    public async Task<List<Android.Bluetooth.BluetoothDevice>> ListPrintersAsync()
    {
        if (!await CheckBluetoothPermissions())
            return new List<Android.Bluetooth.BluetoothDevice>();

        // May switch Bluetooth on and wait a second, so the paired list can be read.
        await EnableBluetoothAdapter();

        return bluetoothAdapter == null ? new List<Android.Bluetooth.BluetoothDevice>() : bluetoothAdapter.BondedDevices.ToList();
    }

    /// <summary>
    /// CHECA PERMISSÕES(BLUETOOTH)
    /// </summary>
    public async Task<bool> CheckBluetoothPermissions()
    {
        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S)
        {
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Bluetooth>();
            if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            {
                status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Bluetooth>();
            }
            return status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
        }
        else if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
        {
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
            if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            {
                status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
            }
            return status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
        }
        return true;
    }

    /// <summary>
    /// Método para conectar na impressora vinculada
    /// </summary>
    public async Task<bool> ConnectPrinter(Android.Bluetooth.BluetoothDevice device, ConfigModel.PrinterModelDevice modelDevice)
    {
        try
        {
            // The branch is chosen from the saved configuration, not from the modelDevice
            // parameter. The parameter is only passed on to the driver.
            if (Shared.frame.config.ModelDevice.IsPositivoPrinter())
            {
                var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (_positivoManager == null)
                {
                    _positivoManager = new PositivoDriver(context, modelDevice);
                    // The first call creates the driver and waits (up to 5 s) for the service to
                    // bind. Later calls run PrinterInit directly. Either way it returns true, and
                    // ProcessPrint then calls ConnectAsync, which rebinds only if the bind failed.
                    _positivoManager.ServiceConnected += (s, e) =>
                    {
                        _positivoManager.PrinterInit();
                    };
                    await _positivoManager.OnPrinterStart();
                }
                else
                {
                    _positivoManager.PrinterInit();
                }
                return true;
            }

            // Discovery is cancelled before connecting, since an active scan slows RFCOMM
            // connections.
            bluetoothAdapter?.CancelDiscovery();
            if (device != null)
            {
                System.Threading.Tasks.Task connectTask = null;

                try
                {
                    // Limpeza rigorosa antes de criar novo socket
                    if (bluetoothSocket != null)
                    {
                        bluetoothSocket.Close();
                        bluetoothSocket.Dispose();
                        bluetoothSocket = null;
                    }

                    // An insecure socket is created, so the connection does not require an
                    // authenticated link key for this service.
                    bluetoothSocket = device.CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB"));

                    // Limita a tentativa de conexão a 5 segundos.
                    connectTask = bluetoothSocket.ConnectAsync();
                    using (var cts = new System.Threading.CancellationTokenSource(System.TimeSpan.FromSeconds(5)))
                    {
                        // WaitAsync stops waiting after 5 s by throwing
                        // OperationCanceledException. The pending connect itself keeps running
                        // until the socket is closed below.
                        await connectTask.WaitAsync(cts.Token);
                    }

                    if (bluetoothSocket.IsConnected)
                    {
                        if (modelDevice == ConfigModel.PrinterModelDevice.ESCPOS || modelDevice == ConfigModel.PrinterModelDevice.BLUETOOTH)
                        {
                            _escPosDriver = new EscPosGenericDriver(bluetoothSocket, modelDevice);
                            await _escPosDriver.InitializeAsync();
                        }
                    }
                    // Returns true once the connect finished within the limit. The ESC/POS driver
                    // is built only if the socket also reports that it is connected.
                    return true;
                }
                catch (OperationCanceledException e)
                {
                    if (bluetoothSocket != null)
                    {
                        bluetoothSocket.Close();
                        if (connectTask != null)
                        {
                            // Closing the socket makes the pending connect fail. Reading
                            // t.Exception in this continuation marks that failure as observed, so
                            // it does not surface as an unobserved task exception.
                            connectTask.ContinueWith(t => { var ex = t.Exception; }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                        }
                        bluetoothSocket.Dispose();
                        bluetoothSocket = null;
                    }
                    LogMessages.WriteError(e, $"Timeout em {modelDevice}");
                    return false;
                }
                catch (System.Exception e)
                {
                    // Proteção contra queda brusca do hardware
                    if (bluetoothSocket != null)
                    {
                        bluetoothSocket.Close();
                        if (connectTask != null)
                        {
                            connectTask.ContinueWith(t => { var ex = t.Exception; }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                        }
                        bluetoothSocket.Dispose();
                        bluetoothSocket = null;
                    }

                    // Known disconnects are only logged. Anything else is reported with the model.
                    if (!IsIgnorablePrinterError(e))
                    {
                        LogMessages.ReportPrinterError(e, modelDevice);
                    }
                    else
                    {
                        LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_PreparePrint);
                    }
                }
            }
            return false;
        }
        catch (System.Exception e)
        {
            LogMessages.ReportPrinterError(e, modelDevice);
            return false;
        }
    }

    /// <summary>
    /// Método para reconexão de impressora caso esteja desconectada
    /// </summary>
    public async Task<bool> GetSavedBondedDeviceAndConnectAsync(string bondedDeviceAddress)
    {
        try
        {
            if (!await CheckBluetoothPermissions())
            {
                DependencyService.Get<IUserDialogs>().SnackbarShow(MelsaBex.Resources.Strings.DebugMessages.Dialog_BluetoothPerm);
                return false;
            }

            if (Shared.frame.config.ModelDevice.IsPositivoPrinter())
            {
                var success = await ConnectPrinter(null, Shared.frame.config.ModelDevice);
                if (!success)
                    throw new System.Exception($"Falha de conexão: {Shared.frame.config.ModelDevice} retornou false");
                return true;
            }

            // A live socket is kept. Only the missing driver is recreated, so a print does not
            // force a new Bluetooth handshake.
            if (bluetoothSocket != null && bluetoothSocket.IsConnected)
            {
                if (_escPosDriver == null)
                {
                    if (Shared.frame.config.ModelDevice == ConfigModel.PrinterModelDevice.ESCPOS || Shared.frame.config.ModelDevice == ConfigModel.PrinterModelDevice.BLUETOOTH)
                    {
                        _escPosDriver = new EscPosGenericDriver(bluetoothSocket, Shared.frame.config.ModelDevice);
                        await _escPosDriver.InitializeAsync();
                    }
                }
                return true;
            }

            if (bluetoothAdapter == null)
            {
                await EnableBluetoothAdapter();
            }

            bluetoothAdapter?.CancelDiscovery();

            // An empty or blank saved address means no printer was chosen, so no socket is
            // attempted.
            if (string.IsNullOrWhiteSpace(bondedDeviceAddress))
            {
                LogMessages.WriteInfo("Endereço MAC nulo");
                return false;
            }

            var targetDevice = bluetoothAdapter.GetRemoteDevice(bondedDeviceAddress);

            // Any stale socket is closed before a new one is created, so the field never holds two
            // sockets.
            if (bluetoothSocket != null)
            {
                bluetoothSocket.Close();
                bluetoothSocket.Dispose();
                bluetoothSocket = null;
            }

            bluetoothSocket = targetDevice.CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB"));

            System.Threading.Tasks.Task connectTask = null;
            try
            {
                connectTask = bluetoothSocket.ConnectAsync();
                using (var cts = new System.Threading.CancellationTokenSource(System.TimeSpan.FromSeconds(5)))
                {
                    // Same 5-second limit as ConnectPrinter. A timeout ends up in the
                    // OperationCanceledException handler below.
                    await connectTask.WaitAsync(cts.Token);
                }
            }
            catch (OperationCanceledException e)
            {
                if (bluetoothSocket != null)
                {
                    bluetoothSocket.Close();
                    if (connectTask != null)
                    {
                        connectTask.ContinueWith(t => { var ex = t.Exception; }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                    }
                    bluetoothSocket.Dispose();
                    bluetoothSocket = null;
                }
                DependencyService.Get<IUserDialogs>().SnackbarShow(MelsaBex.Resources.Strings.DebugMessages.Dialog_ReconnectPrinter);
                LogMessages.ReportError(e, $"Timeout na reconexão :{Shared.frame.config.ModelDevice}.");
                return false;
            }
            catch (System.Exception e)
            {
                if (bluetoothSocket != null)
                {
                    bluetoothSocket.Close();
                    if (connectTask != null)
                    {
                        connectTask.ContinueWith(t => { var ex = t.Exception; }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                    }
                    bluetoothSocket.Dispose();
                    bluetoothSocket = null;
                }

                DependencyService.Get<IUserDialogs>().SnackbarShow(MelsaBex.Resources.Strings.DebugMessages.Dialog_ReconnectPrinter);

                if (!IsIgnorablePrinterError(e))
                {
                    LogMessages.ReportPrinterError(e, Shared.frame.config.ModelDevice);
                }
                else
                {
                    LogMessages.WriteError(e, "Falha na reconexão (impressora desligada/ausente): " + e.Message);
                }
                return false;
            }

            // The ESC/POS driver is created only for ESC/POS and generic Bluetooth models. Other
            // models return the bare socket state for JavaInterop to use.
            if (bluetoothSocket.IsConnected)
            {
                if (Shared.frame.config.ModelDevice == ConfigModel.PrinterModelDevice.ESCPOS || Shared.frame.config.ModelDevice == ConfigModel.PrinterModelDevice.BLUETOOTH)
                {
                    _escPosDriver = new EscPosGenericDriver(bluetoothSocket, Shared.frame.config.ModelDevice);
                    await _escPosDriver.InitializeAsync();
                }
            }

            return bluetoothSocket.IsConnected;
        }
        catch (System.Exception e)
        {
            DependencyService.Get<IUserDialogs>().SnackbarShow(MelsaBex.Resources.Strings.DebugMessages.Dialog_ReconnectPrinter);
            LogMessages.ReportPrinterError(e, Shared.frame.config.ModelDevice);
            return false;
        }
    }

    /// <summary>
    /// Renders the bitmap as a single-page PDF in memory and returns its bytes. The page is
    /// bitmap.Width wide and yIndex tall. For example, 384 and 900 give a 384 by 900 page, so rows
    /// below yIndex fall outside the page.
    /// </summary>
    public byte[] ConvertBitmapToPdfByteArray(SKBitmap bitmap, float yIndex, SKPaint textPaint)
    {
        var metadata = new SKDocumentPdfMetadata(100);
        using (var ms = new System.IO.MemoryStream())
        {
            using (var doc = SKDocument.CreatePdf(ms, metadata))
            {
                // BeginPage: Defina a largura da página igual à do bitmap
                using (var canvas = doc.BeginPage(bitmap.Width, yIndex))
                {
                    // DrawImage: Desenha a imagem na página atual do document
                    canvas.DrawImage(SKImage.FromBitmap(bitmap), 0, 0, textPaint);
                }
                // The page is ended explicitly before the document is disposed. ToArray runs only
                // after the document's using block, so the stream holds the complete PDF.
                doc.EndPage();
            }
            return ms.ToArray();
        }
    }

    #endregion

    #region Permissions

    /// <summary>
    /// Requests storage write permission only when its status is Denied. Other statuses are
    /// returned as checked. Denied is returned if the check itself throws.
    /// </summary>
    public async Task<Microsoft.Maui.ApplicationModel.PermissionStatus> CheckPermissionWrite()
    {
        var writeStorage = Microsoft.Maui.ApplicationModel.PermissionStatus.Denied;
        try
        {
            writeStorage = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>();
            if (writeStorage == Microsoft.Maui.ApplicationModel.PermissionStatus.Denied)
            {
                writeStorage = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>();
            }
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_CheckPermission);
        }
        return writeStorage;
    }

    /// <summary>
    /// Same pattern as CheckPermissionWrite, for storage read permission.
    /// </summary>
    public async Task<Microsoft.Maui.ApplicationModel.PermissionStatus> CheckPermissionRead()
    {
        var readStorage = Microsoft.Maui.ApplicationModel.PermissionStatus.Denied;
        try
        {
            readStorage = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>();
            if (readStorage == Microsoft.Maui.ApplicationModel.PermissionStatus.Denied)
            {
                readStorage = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>();
            }
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_CheckPermission);
        }
        return readStorage;
    }

    /// <summary>
    /// Same pattern as CheckPermissionWrite, for the phone permission.
    /// </summary>
    public async Task<Microsoft.Maui.ApplicationModel.PermissionStatus> CheckPermissionPhone()
    {
        var readPhone = Microsoft.Maui.ApplicationModel.PermissionStatus.Denied;
        try
        {
            readPhone = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Phone>();
            if (readPhone == Microsoft.Maui.ApplicationModel.PermissionStatus.Denied)
            {
                readPhone = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Phone>();
            }
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_CheckPermission);
        }
        return readPhone;
    }

    /// <summary>
    /// Método para verificar se as permissões de acesso a memória (escrita e leitura) em tempo de execução
    /// </summary>
    public async void CheckPermissions()
    {
        try
        {
            do
            {
                await CheckPermissionRead();
                await CheckPermissionWrite();
                await CheckPermissionPhone();
            }
            while (Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>()
                       .Equals(Microsoft.Maui.ApplicationModel.PermissionStatus.Denied) &&
                   Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>()
                       .Equals(Microsoft.Maui.ApplicationModel.PermissionStatus.Denied) &&
                   Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Phone>()
                       .Equals(Microsoft.Maui.ApplicationModel.PermissionStatus.Denied));
        }
        catch (System.Exception e)
        {
            LogMessages.WriteError(e, MelsaBex.Resources.Strings.DebugMessages.Error_CheckPermission);
        }
    }

    #endregion

    /// <summary>
    /// True only when an ESC/POS driver exists and reports a live connection. A Positivo or
    /// JavaInterop printer therefore always reads as not ready here.
    /// </summary>
    public bool IsEscPosReady() => _escPosDriver != null && _escPosDriver.IsConnected;

    /// <summary>
    /// Decides whether a failure is an ordinary disconnect or timeout, which is logged, rather than
    /// one worth reporting. Cancellations, timeouts and Java IOExceptions whose lowercased message
    /// contains one of the listed phrases count as ignorable. The check then walks the inner
    /// exceptions. For example, a wrapper around an IOException with the message "Broken pipe"
    /// returns true. A null message is treated as empty and matches nothing.
    /// </summary>
    private bool IsIgnorablePrinterError(System.Exception ex)
    {
        if (ex is OperationCanceledException || ex is TimeoutException) return true;
        if (ex is Java.IO.IOException jex)
        {
            string msg = jex.Message?.ToLowerInvariant() ?? "";
            if (msg.Contains("read failed") || 
                msg.Contains("socket might closed") || 
                msg.Contains("timeout") || 
                msg.Contains("broken pipe") || 
                msg.Contains("host is down") || 
                msg.Contains("connection reset") || 
                msg.Contains("software caused connection abort") ||
                msg.Contains("bt socket closed"))
                return true;
        }
        // Recurses until a match is found or the chain ends, so a deeply wrapped socket error is
        // still recognised.
        if (ex.InnerException != null) return IsIgnorablePrinterError(ex.InnerException);
        return false;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Only tracked ticket files and URIs are removed here. The socket and drivers are
                // left as they are.
                DeleteTicket();
            }
            disposedValue = true;
        }
    }

    #region Private Methods

    /// <summary>
    /// Método que habilita o Bluetooth do aparelho do usuário(caso não esteja habilitado)
    /// </summary>
    private async Task EnableBluetoothAdapter()
    {
        // DefaultAdapter is read on every call, so the field always reflects the current adapter.
        bluetoothAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
        if (!bluetoothAdapter.IsEnabled)
        {
            // Asks to switch Bluetooth on, then waits a fixed second for the adapter to come up.
            // The wait does not check whether it actually did.
            bluetoothAdapter.Enable();
            await Task.Delay(1000);
        }
    }

    /// <summary>
    /// Método para informar dispositivo que tem o mac address igual a informado
    /// </summary>
    private Android.Bluetooth.BluetoothDevice GetBluetoothDeviceByBondedAddress(string bondedDeviceAddress)
    {
        // O Android nativo necessita de um BluetoothDevice, então pegamos o remoto via MAC Address já pareado pelo SO:
        return bluetoothAdapter.GetRemoteDevice(bondedDeviceAddress);
    }

    #endregion

    /// <summary>
    /// Runs DeleteTicket once through Dispose(bool). The finalizer is suppressed because that
    /// cleanup has already run.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
