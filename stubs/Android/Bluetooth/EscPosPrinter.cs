// Stand-in for the ESC/POS thermal printer at the other end of the Bluetooth socket: it keeps the raw
// bytes of each connection (printer/escpos-<time>.bin, written as they arrive) and draws the GS v 0 raster
// of each job it prints into a PNG.
using System.Collections.Concurrent;
using SkiaSharp;
using Device = AndroidStandIn.Device;

namespace Android.Bluetooth
{
    internal sealed class EscPosPrinter
    {
        const int LineDots = 24; // paper fed per line feed
        readonly BluetoothDevice device;
        readonly string raw; // the connection's bytes
        readonly List<byte> job = new();
        readonly List<byte[]> rows = new(); // printed dot rows, 1 bit per dot, MSB left
        readonly List<string> text = new();
        readonly System.Text.StringBuilder line = new();
        int parsed;
        int rowBytes;
        bool closed;

        public EscPosPrinter(BluetoothDevice device)
        {
            this.device = device;
            raw = Path.Combine(Device.Dir("printer"), $"escpos-{DateTime.Now:yyyyMMdd-HHmmss-fff}.bin");
            File.WriteAllBytes(raw, Array.Empty<byte>());
            Output = new OutStream(this);
            Input = new InStream();
        }

        public Stream Output { get; }
        public InStream Input { get; }

        void Receive(byte[] buffer, int offset, int count)
        {
            lock (job)
            {
                if (closed) throw new Java.IO.IOException("bt socket closed");
                if (Device.PaperOut) throw new Java.IO.IOException("Broken pipe");
                using (var file = new FileStream(raw, FileMode.Append)) file.Write(buffer, offset, count);
                job.AddRange(new ArraySegment<byte>(buffer, offset, count));
                Parse();
            }
        }

        public void Close()
        {
            lock (job)
            {
                if (rows.Count > 0 || text.Count > 0 || line.Length > 0) EndJob(job.Count);
                closed = true;
            }
        }

        /// <summary>Runs the complete commands received so far.</summary>
        void Parse()
        {
            while (parsed < job.Count)
            {
                int n = Command(parsed);
                if (n == 0) return; // incomplete: wait for more bytes
                if (n > 0) parsed += n; // (< 0: a job ended and the buffer restarted)
            }
        }

        int Avail(int at) => job.Count - at;

        /// <summary>Executes the command at <paramref name="at"/>; its length, 0 when incomplete, -1 when a job ended.</summary>
        int Command(int at)
        {
            byte b = job[at];
            if (b == 0x1B) // ESC
            {
                if (Avail(at) < 2) return 0;
                switch (job[at + 1])
                {
                    case 0x40: // ESC @: reset, a new job starts
                        if (rows.Count > 0 || text.Count > 0 || line.Length > 0) { EndJob(at); return -1; }
                        return 2;
                    case 0x64: // ESC d n: feed n lines
                        if (Avail(at) < 3) return 0;
                        Feed(job[at + 2]);
                        return 3;
                    default: // ESC x n (alignment, bold...): no effect on the drawing
                        return Avail(at) < 3 ? 0 : 3;
                }
            }
            if (b == 0x1D) // GS
            {
                if (Avail(at) < 2) return 0;
                switch (job[at + 1])
                {
                    case 0x76: // GS v 0 m xL xH yL yH data: raster image
                        if (Avail(at) < 8) return 0;
                        int w = job[at + 4] + 256 * job[at + 5], h = job[at + 6] + 256 * job[at + 7];
                        if (Avail(at) < 8 + w * h) return 0;
                        FlushLine();
                        for (int r = 0; r < h; r++) rows.Add(job.GetRange(at + 8 + r * w, w).ToArray());
                        rowBytes = Math.Max(rowBytes, w);
                        return 8 + w * h;
                    case 0x56: // GS V m [n]: cut, the job is done
                        if (Avail(at) < 3) return 0;
                        int len = job[at + 2] >= 65 ? 4 : 3;
                        if (Avail(at) < len) return 0;
                        EndJob(at + len);
                        return -1;
                    default: // GS ! n and the like
                        return Avail(at) < 3 ? 0 : 3;
                }
            }
            if (b == 0x10) // DLE EOT n: status request, answer "online, paper present"
            {
                if (Avail(at) < 3) return 0;
                Input.Answer(0x12);
                return 3;
            }
            if (b == 0x0A) { FlushLine(); Feed(1); return 1; }
            if (b >= 0x20) line.Append((char)b);
            return 1;
        }

        void FlushLine()
        {
            if (line.Length == 0) return;
            text.Add(line.ToString());
            line.Clear();
        }

        void Feed(int lines)
        {
            if (rowBytes == 0) return; // nothing printed yet: paper just moves
            for (int i = 0; i < lines * LineDots; i++) rows.Add(new byte[rowBytes]);
        }

        /// <summary>Ends the job (the first <paramref name="end"/> bytes received) and writes its picture; the rest starts the next job.</summary>
        void EndJob(int end)
        {
            FlushLine();
            var what = $"{end} bytes (in printer/{Path.GetFileName(raw)})";
            if (rows.Count > 0)
            {
                var png = Path.Combine(Device.Dir("printer"), $"escpos-{DateTime.Now:yyyyMMdd-HHmmss-fff}.png");
                SavePng(png);
                what += $", image {rowBytes * 8}x{rows.Count} -> printer/{Path.GetFileName(png)}";
            }
            if (text.Count > 0) what += ", text: " + string.Join(" / ", text);
            Device.Notice($"print: ESC/POS on {device.Name} ({device.Address}) {what}");
            job.RemoveRange(0, end);
            parsed = 0;
            rows.Clear();
            text.Clear();
            rowBytes = 0;
        }

        void SavePng(string path)
        {
            using var bmp = new SKBitmap(rowBytes * 8, rows.Count, SKColorType.Rgba8888, SKAlphaType.Opaque);
            for (int y = 0; y < rows.Count; y++)
                for (int x = 0; x < rowBytes * 8; x++)
                {
                    var r = rows[y];
                    bool dot = x / 8 < r.Length && (r[x / 8] & (0x80 >> (x % 8))) != 0;
                    bmp.SetPixel(x, y, dot ? SKColors.Black : SKColors.White);
                }
            using var file = File.Create(path);
            bmp.Encode(file, SKEncodedImageFormat.Png, 100);
        }

        sealed class OutStream : Stream
        {
            readonly EscPosPrinter printer;
            public OutStream(EscPosPrinter printer) { this.printer = printer; }
            public override void Write(byte[] buffer, int offset, int count) => printer.Receive(buffer, offset, count);
            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken token)
            {
                Write(buffer, offset, count);
                return Task.CompletedTask;
            }
            public override void Flush() { }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }

        /// <summary>What the printer sends back (status bytes).</summary>
        internal sealed class InStream : Stream
        {
            readonly ConcurrentQueue<byte> bytes = new();
            readonly SemaphoreSlim available = new(0);

            public void Answer(byte b) { bytes.Enqueue(b); available.Release(); }

            public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token)
            {
                if (count == 0) return 0;
                await available.WaitAsync(token);
                bytes.TryDequeue(out buffer[offset]);
                return 1;
            }
            public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer, offset, count, default).GetAwaiter().GetResult();
            public override void Flush() { }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
