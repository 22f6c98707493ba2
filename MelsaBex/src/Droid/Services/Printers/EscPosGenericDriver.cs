/*
 * Drives an ESC/POS thermal printer over an already-open Bluetooth socket by writing raw command
 * bytes to the socket's streams. Text, image, feed and cut operations build byte arrays and pass
 * them to SendBytesAsync, which marks the driver faulted on any write failure. A failed or
 * timed-out status check marks it faulted too. Images are scaled to 384 pixels wide, converted on
 * a worker thread into 1-bit raster blocks of at most 128 rows, trimmed below the last dark row,
 * and sent one block at a time with a pause between blocks. Once faulted, IsConnected stays false
 * and each operation returns without sending anything.
 */
using Android.Bluetooth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using static MelsaBex.Model.ConfigModel;
using MelsaBex.Shared;
using SkiaSharp;

namespace MelsaBex.Droid.Services.Printers
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1416:Validate platform compatibility", Justification = "O código é específico para Android, validação na interface separando as âncoras")]
    public class EscPosGenericDriver
    {
        /// <summary>
        /// Nullable in type only: the constructor reads both streams from it at once, so passing a
        /// null socket throws there.
        /// </summary>
        private readonly BluetoothSocket? _socket;
        private readonly Stream _outputStream;
        private readonly Stream _inputStream;
        /// <summary>
        /// Set after a failed write or status read and never set back to false in this class, so
        /// IsConnected stays false for the rest of this instance's life.
        /// </summary>
        private bool _isFaulted;
        private readonly PrinterModelDevice _modelDevice;
        /// <summary>
        /// Pause after each image chunk, including the final paper-feed chunk.
        /// </summary>
        private const int CHUNK_DELAY_MS = 100;

        public EscPosGenericDriver(BluetoothSocket socket, PrinterModelDevice modelDevice)
        {
            _socket = socket;
            _outputStream = socket!.OutputStream!;
            _inputStream = socket.InputStream!;
            _modelDevice = modelDevice;
        }

        public bool IsConnected => _socket != null && _socket.IsConnected && !_isFaulted;

        public async Task InitializeAsync()
        {
            // ESC @ resets the printer to its power-on settings, clearing any alignment, emphasis
            // or size left by earlier jobs.
            var init = new byte[] { 0x1B, 0x40 };
            await SendBytesAsync(init);
        }

        public async Task<bool> CheckPrinterStatusAsync()
        {
            if (!IsConnected) return false;
            try
            {
                // DLE EOT 1 asks the printer for a status byte. It is written directly rather than
                // through SendBytesAsync, so a write failure lands in this method's catch and
                // returns false instead of throwing.
                var statusRequest = new byte[] { 0x10, 0x04, 0x01 };
                await _outputStream.WriteAsync(statusRequest, 0, statusRequest.Length);
                await _outputStream.FlushAsync();

                var buffer = new byte[1];
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                {
                    // The same token goes to both ReadAsync and WaitAsync, so the wait ends after
                    // 3 seconds even if the Bluetooth stream ignores cancellation; the timeout
                    // then surfaces as OperationCanceledException.
                    int readCount = await _inputStream.ReadAsync(buffer, 0, buffer.Length, cts.Token).WaitAsync(cts.Token);

                    // Any byte at all counts as online, because the status bits are not inspected.
                    // A read of 0 bytes returns false without marking the driver faulted.
                    if (readCount > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (OperationCanceledException)
            {
                // A timeout is treated as a lost printer, so every later call is skipped by this
                // instance.
                _isFaulted = true;
                LogMessages.WriteError("Timeout ao ler status da impressora. Possível queda de energia/conexão.");
                return false;
            }
            catch (Exception ex)
            {
                _isFaulted = true;
                LogMessages.ReportPrinterError(ex, _modelDevice);
                return false;
            }
        }

        public async Task PrintTextAsync(string text, bool bold = false, bool doubleSize = false, bool center = false)
        {
            if (!IsConnected) return;

            var commands = new List<byte>();
            // Style is set before the text: ESC a sets alignment (1 centre, 0 left), ESC E turns
            // bold on or off, and GS ! sets size, where 0x11 doubles both width and height.
            commands.AddRange(new byte[] { 0x1B, 0x61, (byte)(center ? 1 : 0) });
            commands.AddRange(new byte[] { 0x1B, 0x45, (byte)(bold ? 1 : 0) });
            commands.AddRange(new byte[] { 0x1D, 0x21, (byte)(doubleSize ? 0x11 : 0x00) });

            var textBytes = System.Text.Encoding.UTF8.GetBytes(text);
            commands.AddRange(textBytes);

            // Each style is reset after the text and a line feed ends the line, so one call's
            // formatting never carries into the next.
            commands.AddRange(new byte[] { 0x1B, 0x45, 0x00 });
            commands.AddRange(new byte[] { 0x1D, 0x21, 0x00 });
            commands.AddRange(new byte[] { 0x1B, 0x61, 0x00 });
            commands.Add(0x0A);

            await SendBytesAsync(commands.ToArray());
        }

        public async Task PrintImageAsync(SKBitmap bitmap)
        {
            if (!IsConnected || bitmap == null) return;

            try
            {
                // Scaling and rasterising run on a thread-pool thread, and the chunks are sent
                // only after all of them are built.
                List<byte[]> chunks = await Task.Run(() =>
                {
                    const int PRINTER_WIDTH_PX = 384;
                    var bmpToPrint = bitmap;

                    var needsResize = bitmap.Width != PRINTER_WIDTH_PX;

                    if (needsResize)
                    {
                        // Height keeps the aspect ratio, so a 576×900 bitmap becomes 384×600. No
                        // filtering means nearest pixels are picked, which keeps edges hard for
                        // the later threshold.
                        var info = new SKImageInfo(PRINTER_WIDTH_PX, (int)(bitmap.Height * ((float)PRINTER_WIDTH_PX / bitmap.Width)));
                        bmpToPrint = bitmap.Resize(info, SKFilterQuality.None);
                    }

                    var result = BitmapToEscPosBytes(bmpToPrint);

                    // Only the scaled copy is disposed; the caller's bitmap is left to the caller.
                    if (needsResize) bmpToPrint.Dispose();

                    return result;
                });

                foreach (var chunk in chunks)
                {
                    await SendBytesAsync(chunk);
                    await Task.Delay(CHUNK_DELAY_MS);
                }
            }
            catch (Exception ex)
            {
                // Write errors already reported by SendBytesAsync are reported again here.
                // Conversion errors are reported here too, and both are rethrown.
                ex.ReportPrinterError(_modelDevice);
                throw;
            }
        }

        public async Task FeedAndCutAsync(int lines = 3)
        {
            if (!IsConnected) return;
            var commands = new List<byte>();
            // Adds one line feed per requested line; zero or a negative count adds none, so only
            // the cut command is sent.
            for (var i = 0; i < lines; i++) commands.Add(0x0A);
            // GS V cut command with mode 0x42 and a feed amount of 0.
            commands.AddRange(new byte[] { 0x1D, 0x56, 0x42, 0x00 });

            try
            {
                await SendBytesAsync(commands.ToArray());
            }
            catch (Exception ex)
            {
                ex.ReportPrinterError(_modelDevice);
                throw;
            }
        }

        private async Task SendBytesAsync(byte[] data)
        {
            // Returns without error when not connected, so callers cannot tell a skipped send from
            // a completed one.
            if (!IsConnected) return;
            try
            {
                await _outputStream.WriteAsync(data, 0, data.Length);
                await _outputStream.FlushAsync();
            }
            catch (Exception ex)
            {
                // The driver is marked faulted before reporting and rethrowing, so every later
                // send is skipped.
                _isFaulted = true;
                ex.ReportPrinterError(_modelDevice);
                throw;
            }
        }

        // -----------------------------------------------------------
        // ALGORITMO DE RASTREIO VERTICAL (Bounding Box / Crop)
        // -----------------------------------------------------------
        private List<byte[]> BitmapToEscPosBytes(SKBitmap bmp)
        {
            // Produces raster-image chunks for the printer's GS v 0 command, followed by a feed
            // command. Bitmaps that are neither RGBA8888 nor BGRA8888 are first copied to RGBA8888
            // so that every pixel is 4 bytes.
            SKBitmap? workingBmp = bmp;
            var disposeBmp = false;

            if (bmp.ColorType != SKColorType.Rgba8888 && bmp.ColorType != SKColorType.Bgra8888)
            {
                workingBmp = bmp.Copy(SKColorType.Rgba8888);
                disposeBmp = true;
            }

            var width = workingBmp.Width;
            var height = workingBmp.Height;
            // Indexing below assumes rows are packed at width×4 bytes; the length checks skip any
            // index past the buffer instead of throwing.
            var pixels = workingBmp.Bytes;
            var bytesPerPixel = 4;

            // --- CONFIGURAÇÃO: MARGEM INFERIOR PERSONALIZADA ---
            var BOTTOM_MARGIN_PIXELS = 20;

            // 1. Detectar onde terminam os pixels verticalmente
            var lastInkRow = 0;
            var foundInk = false;

            // Scans upward from the bottom for the first row holding an opaque (alpha > 128), dark
            // (weighted luminance < 128) pixel. For example, with height 300 and the last ink at
            // row 250, the result is 250 + 1 + 20 = 271 rows; ink at row 290 gives 311, which is
            // clamped to 300.
            for (var y = height - 1; y >= 0; y--)
            {
                for (var x = 0; x < width; x++)
                {
                    var i = (y * width + x) * bytesPerPixel;
                    if (i + 3 < pixels.Length)
                    {
                        var r = pixels[i];
                        var g = pixels[i + 1];
                        var b = pixels[i + 2];
                        var a = pixels[i + 3];

                        double luminance = r * 0.299 + g * 0.587 + b * 0.114;

                        if (a > 128 && luminance < 128)
                        {
                            lastInkRow = y + 1 + BOTTOM_MARGIN_PIXELS;

                            if (lastInkRow > height) lastInkRow = height;

                            foundInk = true;
                            break;
                        }
                    }
                }

                if (foundInk) break;
            }

            // The value is 0 here only when no ink was found, since any match gives at least 21; a
            // blank image is therefore sent as one empty row.
            if (lastInkRow == 0) lastInkRow = 1; // Evita imagem 0x0

            var chunks = new List<byte[]>();
            // Eight pixels fit in each byte, rounded up, so 384 pixels give 48 bytes per row.
            var bytesPerLine = (width + 7) / 8;
            var maxChunkHeight = 128;
            var currentY = 0;

            // Rows are split into blocks of at most 128, so 271 rows become blocks of 128, 128 and
            // 15.
            while (currentY < lastInkRow)
            {
                var chunkHeight = Math.Min(maxChunkHeight, lastInkRow - currentY);
                var chunkData = new List<byte>();

                // GS v 0 header: mode 0, then width in bytes and height in rows, each written as a
                // low byte followed by a high byte.
                chunkData.Add(0x1D);
                chunkData.Add(0x76);
                chunkData.Add(0x30);
                chunkData.Add(0x00);
                chunkData.Add((byte)(bytesPerLine % 256));
                chunkData.Add((byte)(bytesPerLine / 256));
                chunkData.Add((byte)(chunkHeight % 256));
                chunkData.Add((byte)(chunkHeight / 256));

                for (var y = currentY; y < currentY + chunkHeight; y++)
                    for (var byteIndex = 0; byteIndex < bytesPerLine; byteIndex++)
                    {
                        byte b = 0;
                        // Bit 7 holds the leftmost of the eight pixels, and a set bit prints
                        // black. Bits past the image width stay 0, and pixels with alpha of 128 or
                        // less print white whatever their colour.
                        for (var bit = 0; bit < 8; bit++)
                        {
                            var x = (byteIndex * 8) + bit;
                            if (x < width)
                            {
                                var i = (y * width + x) * bytesPerPixel;
                                if (i + 3 < pixels.Length)
                                {
                                    var a = pixels[i + 3];
                                    if (a > 128)
                                    {
                                        var r = pixels[i];
                                        var g = pixels[i + 1];
                                        var blue = pixels[i + 2];
                                        double luminance = r * 0.299 + g * 0.587 + blue * 0.114;
                                        if (luminance < 128) b |= (byte)(1 << (7 - bit));
                                    }
                                }
                            }
                        }

                        chunkData.Add(b);
                    }

                chunks.Add(chunkData.ToArray());
                // Adding the full block height still ends the loop correctly, because only the
                // final block can be shorter than 128.
                currentY += maxChunkHeight;
            }

            // Avanço de papel final (importante para não cortar a última linha física da TCL)
            chunks.Add(new byte[] { 0x1B, 0x64, 0x03 });

            // Only the RGBA copy made above is disposed, never the caller's bitmap.
            if (disposeBmp) workingBmp?.Dispose();
            return chunks;
        }
    }
}
