// Stand-in for the back-end lottery host: answers the terminal's ISO 8583 requests and serves the update files.
/*
Protocol (fixed here once; the app and this host both follow it; later issues add their transactions)

  Wire: one request per TCP connection, one reply. [2-byte big-endian length][body], body <= 4096 bytes.
    body = header 60 00 01 00 00 | MTI (2 bytes BCD) | 64-bit bitmap (8 bytes) | fields in ascending order.
    Field table: 001_MelsaBex/src/iso8583/isoFields.cs. n = BCD (2 digits a byte, left nibble 0 when odd),
    ans = Latin-1; LLVAR = 1-byte BCD length, LLLVAR = 2-byte BCD length.
      0 MTI n4 | 3 n6 | 4 n12 | 7 n10 | 11 n6 | 12 n6 | 13 n4 | 14 n6 (yyMMdd) | 38 ans6 | 39 ans2 |
      41 ans8 | 42 ans15 | 43 ans10 | 44 ans..25 LL | 52 ans..25 LL | 56 ans..99 LL |
      60 ans..999 LLL | 61 ans..999 LLL | 62 ans..999 LLL | 63 ans..999 LLL

  Field 3 of a request: 6 digits from the app's transaction list, 6th digit 0 on a first request and
    1 on a follow-up that asks for the next part. Handlers are keyed by its first 4 digits.

  Every reply:
    0  request MTI + 10 (0800 -> 0810, 0200 -> 0210, ...)
    3  request's first 4 digits + force digit (0, or --force 2 silent init / 4 app update / 5 table refresh)
       + more digit (1 while more field 63 follows, else 0)
    11, 41, 42, 43  echoed when the request has them (INIT assigns 41/42)
    38 host NSU, 6 digits, from the host's counter (one per reply)
    39 "00", or a refusal code (a number in the app's iso_errors table); --refuse CODE forces it on all replies

  INIT 0800 / 810000 (follow-up 810001)
    request: 7, 12, 13; 38 last host NSU (when the terminal has one); 41 TerminalId and 42 IdentCode
             (absent on a first install); 43 serial (required); 52 ICCID; 60 app version (required)
    reply:   41 TerminalId (8 digits) and 42 IdentCode (15 digits) assigned per serial, the same on every INIT;
             63 next part (at most 999 bytes) of the set-up tables (tables.txt), cut anywhere: the terminal
             joins the parts before reading them. The cursor is kept per serial (43); a request ending in 0
             starts again from the beginning.
    refusal: 67 (TERM_NAO_INICIALIZADO) when 43 or 60 is missing.
  INIT_COLLECTOR 0800 / 820000 (follow-up 820001)
    as INIT, and 44 ("0" + collector code) is required, else 62 (COBRADOR_INVALIDO); 41/42 are echoed.

  Other transactions (sale, confirm, repeat, cancel, cash, cards, reports): not designed yet; answered with
    the fields of "Every reply" and 39 = "00".

  Set-up tables (field 63 of INIT): records "tag|v1|v2|...\n", Latin-1, no '|' or '\n' inside a value,
    booleans 0/1. A tag present replaces its whole table on the terminal.
    pos_config|Name|value                      one ConfigModel property
    loterias|Id|Desc|Sun|Mon|Tue|Wed|Thu|Fri|Sat|Hour|Minute|Type|MaxPlace
    modalidades|Id|Abrev|Desc|MinGroup|MaxGroup|MaxBet|MinLength|MaxLength|AcceptType|SplitValue|AllowRepeat
    specialmod|Id|ModId|Desc|ColIni|ColFin|ColExt|ValeColIni|ValeColFin|ValeColExt|ValeMod|AddVale
    aceitos|IdModality|MaxAccepted|Multiply
    cutvalues|Type|Val_Type|Value|Percent|Lotery_id
    betType|BetTypeId|Desc|Msg01|Msg02
    footer|text                                 one line each, in order
    logo|base64 PNG                             one record
    mensagens|MsgId|MsgDesc                     every App.MSGS id
    iso_errors|ErrId|ErrMessage                 every App.ErrMSGS id and every refusal code

  HTTP (same machine, --http-port, default port+1): GET /config/last_version.xml gives
    <versions><maui name="VERSION" /></versions> (--app-version, default 9.9.9); GET /admaui.apk a small file.

  Usage: LotteryHost --port N [--http-port M] [--data DIR] [--force 2|4|5] [--refuse CODE]
                     [--app-version X.Y.Z] [--tables FILE]
*/
using System.Net;
using System.Net.Sockets;
using System.Text;
using iso8583;

static class Program
{
    static readonly object gate = new object();
    static string tables = "";
    static char force = '0';
    static string refuse;
    static string appVersion = "9.9.9";
    static string stateFile;
    static int nsu;
    // serial -> assigned TerminalId / IdentCode
    static readonly Dictionary<string, (string Tid, string Ident)> terminals = new();
    // serial -> offset of the next part of the set-up tables
    static readonly Dictionary<string, int> cursors = new();

    // One handler per processing code (first 4 digits): fills the reply, returns (field 39, more follows).
    static readonly Dictionary<string, Func<isoMessage, isoMessage, (string, bool)>> handlers = new()
    {
        ["8100"] = (req, rep) => Init(req, rep, collector: false),
        ["8200"] = (req, rep) => Init(req, rep, collector: true),
    };

    static async Task Main(string[] args)
    {
        int port = 5800, httpPort = 0;
        string data = null, tablesFile = Path.Combine(AppContext.BaseDirectory, "tables.txt");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--port": port = int.Parse(value); break;
                case "--http-port": httpPort = int.Parse(value); break;
                case "--data": data = value; break;
                case "--force": force = value[0]; break;
                case "--refuse": refuse = value.PadLeft(2, '0'); break;
                case "--app-version": appVersion = value; break;
                case "--tables": tablesFile = value; break;
                default: throw new ArgumentException("Unknown option " + args[i]);
            }
        }
        if (httpPort == 0) httpPort = port + 1;

        // Comment lines (#) and blank lines of the data file are not served.
        tables = string.Concat(File.ReadLines(tablesFile, Encoding.UTF8)
            .Where(line => line.Trim().Length > 0 && !line.StartsWith('#'))
            .Select(line => line.TrimEnd('\r') + "\n"));
        if (data != null)
        {
            Directory.CreateDirectory(data);
            stateFile = Path.Combine(data, "lotteryhost-state.txt");
            LoadState();
        }

        var tcp = new TcpListener(IPAddress.Loopback, port);
        tcp.Start();
        var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
        http.Start();
        Console.WriteLine($"LotteryHost on 127.0.0.1:{port}, HTTP on {httpPort}, tables {tables.Length} bytes");
        _ = ServeHttp(http);
        while (true)
        {
            var client = await tcp.AcceptTcpClientAsync();
            _ = Serve(client);
        }
    }

    static async Task Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var head = new byte[2];
                await stream.ReadExactlyAsync(head);
                var body = new byte[head[0] << 8 | head[1]];
                await stream.ReadExactlyAsync(body);
                var req = new isoMessage();
                if (!req.Parse(body))
                {
                    Console.WriteLine($"REQ unreadable ({body.Length} bytes): connection closed");
                    return;
                }
                Console.WriteLine("REQ " + Describe(req));
                var rep = Answer(req);
                Console.WriteLine("RSP " + Describe(rep));
                await stream.WriteAsync(rep.packForTransmission());
            }
            catch (Exception e)
            {
                Console.WriteLine("ERR " + e.Message);
            }
        }
    }

    static isoMessage Answer(isoMessage req)
    {
        var rep = new isoMessage();
        string code = req.getFieldValue(3).PadRight(6, '0');
        rep.setFieldValue(0, (int.Parse(req.getFieldValue(0)) + 10).ToString("D4"));
        foreach (int field in new[] { 11, 41, 42, 43 })
            rep.setFieldValue(field, req.getFieldValue(field));
        string answer = "00";
        bool more = false;
        lock (gate)
        {
            nsu = nsu % 999999 + 1;
            rep.setFieldValue(38, nsu.ToString("D6"));
            if (refuse != null)
                answer = refuse;
            else if (handlers.TryGetValue(code[..4], out var handler))
                (answer, more) = handler(req, rep);
            SaveState();
        }
        rep.setFieldValue(3, code[..4] + force + (more ? '1' : '0'));
        rep.setFieldValue(39, answer);
        return rep;
    }

    static (string, bool) Init(isoMessage req, isoMessage rep, bool collector)
    {
        string serial = req.getFieldValue(43);
        if (serial.Trim().Length == 0 || req.getFieldValue(60).Length == 0) return ("67", false);
        if (collector && req.getFieldValue(44).Length == 0) return ("62", false);
        if (!collector)
        {
            if (!terminals.TryGetValue(serial, out var assigned))
            {
                long n = terminals.Count + 1;
                terminals[serial] = assigned = ((10000000 + n).ToString(), (100000000000000 + n).ToString());
            }
            rep.setFieldValue(41, assigned.Tid);
            rep.setFieldValue(42, assigned.Ident);
        }
        int from = req.getFieldValue(3).EndsWith('1') && cursors.TryGetValue(serial, out var next) ? next : 0;
        string part = tables.Substring(from, Math.Min(999, tables.Length - from));
        rep.setFieldValue(63, part);
        bool more = from + part.Length < tables.Length;
        if (more) cursors[serial] = from + part.Length;
        else cursors.Remove(serial);
        return ("00", more);
    }

    static string Describe(isoMessage m)
    {
        var line = new StringBuilder(m.getFieldValue(0));
        foreach (int field in isoFields.Table.Keys.Where(f => f > 0).Order())
        {
            string value = m.getFieldValue(field);
            if (value.Length == 0) continue;
            line.Append(' ').Append(field).Append('=');
            if (field == 63) line.Append('(').Append(value.Length).Append(" bytes)");
            else line.Append(value);
        }
        return line.ToString();
    }

    static async Task ServeHttp(HttpListener http)
    {
        while (true)
        {
            var context = await http.GetContextAsync();
            string path = context.Request.Url.AbsolutePath;
            byte[] body = path switch
            {
                "/config/last_version.xml" => Encoding.ASCII.GetBytes(
                    $"<?xml version=\"1.0\" encoding=\"us-ascii\"?>\n<versions><maui name=\"{appVersion}\" /></versions>\n"),
                "/admaui.apk" => Encoding.ASCII.GetBytes("APK stand-in"),
                _ => null
            };
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                context.Response.ContentType = path.EndsWith(".apk") ? "application/vnd.android.package-archive" : "text/xml";
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
            }
            context.Response.Close();
            Console.WriteLine($"HTTP {context.Request.HttpMethod} {path} {context.Response.StatusCode}");
        }
    }

    // State file lines: "nsu|N" and "terminal|serial|TerminalId|IdentCode".
    static void LoadState()
    {
        if (!File.Exists(stateFile)) return;
        foreach (var record in File.ReadLines(stateFile).Select(line => line.Split('|')))
        {
            if (record[0] == "nsu") nsu = int.Parse(record[1]);
            else if (record[0] == "terminal") terminals[record[1]] = (record[2], record[3]);
        }
    }

    static void SaveState()
    {
        if (stateFile == null) return;
        File.WriteAllLines(stateFile, terminals
            .Select(t => $"terminal|{t.Key}|{t.Value.Tid}|{t.Value.Ident}")
            .Prepend($"nsu|{nsu}"));
    }
}
