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

  SALE 0200 / 210000 (follow-up 210001)
    request: 4 ticket total in cents (games and vales, once for each lottery); 61 the lotteries, two-digit ids
             ("0304"); 62 draw date yyMMdd; 63 the bets, at most 1998 chars (2 x 999):
               a game  J/modality/colIni/colFin/colExt/EMD/value/numbers;  followed by its vales
               a vale  V/modality/colIni/colFin/colExt/EMD/value;
             modality = modalidades Id; EMD = E, M, ED, EM, MD, EMD or empty; value in cents, for one lottery;
             numbers joined by ',', the numbers of a group by '.'.
             A first 63 of exactly 999 chars is answered 39 "00" with the more digit 1 and no sale yet: the
             terminal sends the rest of the bets (maybe nothing) in 63 of a 210001 request.
    checks:  the draw date is not past (else 47 DATA_INVALIDA); every lottery is drawn on that weekday and, for
             today, its draw time is still ahead (else 71 LOTERIA ENCERRADA); every game and vale is within
             the aceitos limits of its modality, MaxAccepted applied as the game's AcceptType says ("1" the
             value, "2" the value per number per position, other the value per number; a vale counts its
             game's numbers) (else 70 VALOR_NAO_PERMITIDO); unreadable bets: 87.
    reply:   38 the sale's NSU; 62 its date and time yyMMddHHmmss; 63 the lines (\n) the ticket prints besides
             the games: "SORTEIO dd/MM/yyyy" and one line per lottery.
  SALE_CONFIRM 0202 / 310000
    request: 38 the NSU of the sale whose ticket was printed or shared.
    reply:   the sale is confirmed (again is fine); 72 (NSU_INVALIDO) when this terminal (43) made no such sale.
  The host keeps every sale (NSU, serial, date, draw date, lotteries, total, bets, confirmed) in its state.

  Cards: a player's card, kept by its number (in the host's state), its balance in cents.
    request: 61 the card number (digits); 62 its password (4 digits); 4 the amount in cents of a recharge or
             a redemption; 63 the new password of a password change.
    ACTIVATE_CARD    0600 / 610000  a new card, balance 0, with 62 as its password
    RECHARGE_CARD    0200 / 240000  adds 4 to the balance
    DISCHARGE_CARD   0200 / 250000  a redemption: takes 4 from the balance; 51 (SALDO INSUFICIENTE) past it
    CHANGE_PASS_CARD 0600 / 620000  63 becomes the password
    refusals: 14 (CARTAO INVALIDO) for a number that is no card, or is one already on activation;
              80 (SENHA_INVALIDA) when 62 is not the card's password (all but activation).
    reply:   4 the card's balance after a recharge or a redemption.

  Other transactions (repeat, cancel, cash, reports): not designed yet; answered with the fields of
    "Every reply" and 39 = "00".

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
    // serial -> the first part of a sale's bets, waiting for the rest
    static readonly Dictionary<string, string> pendingBets = new();
    static readonly List<Sold> sales = new();
    // card number -> its password and balance in cents
    static readonly Dictionary<string, (string Pass, long Balance)> cards = new();

    sealed class Sold
    {
        public string Nsu, Serial, DataHora, Draw, Lotteries, Total, Bets;
        public bool Confirmed;
    }

    // One handler per processing code (first 4 digits): fills the reply, returns (field 39, more follows).
    static readonly Dictionary<string, Func<isoMessage, isoMessage, (string, bool)>> handlers = new()
    {
        ["8100"] = (req, rep) => Init(req, rep, collector: false),
        ["8200"] = (req, rep) => Init(req, rep, collector: true),
        ["2100"] = Sale,
        ["3100"] = Confirm,
        ["6100"] = Card,
        ["2400"] = Card,
        ["2500"] = Card,
        ["6200"] = Card,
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

    static (string, bool) Sale(isoMessage req, isoMessage rep)
    {
        string serial = req.getFieldValue(43), part = req.getFieldValue(63);
        bool followUp = req.getFieldValue(3).EndsWith('1');
        if (!followUp && part.Length == 999)
        {
            pendingBets[serial] = part;
            return ("00", true);
        }
        string bets = (followUp ? pendingBets.GetValueOrDefault(serial, "") : "") + part;
        pendingBets.Remove(serial);
        List<string[]> lotteries;
        DateTime draw;
        string refusal;
        try
        {
            refusal = CheckSale(req.getFieldValue(61), req.getFieldValue(62), bets, out lotteries, out draw);
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or DivideByZeroException)
        {
            return ("87", false);
        }
        if (refusal != null) return (refusal, false);
        var sale = new Sold
        {
            Nsu = rep.getFieldValue(38), Serial = serial, DataHora = DateTime.Now.ToString("yyMMddHHmmss"),
            Draw = req.getFieldValue(62), Lotteries = req.getFieldValue(61), Total = req.getFieldValue(4), Bets = bets,
        };
        sales.Add(sale);
        rep.setFieldValue(62, sale.DataHora);
        rep.setFieldValue(63, string.Join("\n", lotteries.Select(l => l[2]).Prepend($"SORTEIO {draw:dd/MM/yyyy}")));
        Console.WriteLine($"SALE NSU {sale.Nsu} draw {sale.Draw} lotteries {sale.Lotteries} total {sale.Total} bets {bets}");
        return ("00", false);
    }

    // Rows of the set-up tables: loterias|Id|Desc|Sun|..|Sat|Hour|Minute|Type|MaxPlace,
    // modalidades|Id|..|AcceptType (9)|.., aceitos|IdModality|MaxAccepted|Multiply.
    static string CheckSale(string lotteryIds, string drawDate, string bets, out List<string[]> lotteries, out DateTime draw)
    {
        lotteries = new();
        var rows = tables.Split('\n').Select(line => line.Split('|')).ToList();
        draw = DateTime.ParseExact(drawDate, "yyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        if (draw < DateTime.Today) return "47";
        if (lotteryIds.Length == 0 || lotteryIds.Length % 2 != 0) return "87";
        foreach (var id in lotteryIds.Chunk(2).Select(c => int.Parse(c)))
        {
            var lot = rows.FirstOrDefault(r => r[0] == "loterias" && int.Parse(r[1]) == id);
            if (lot == null || lot[3 + (int)draw.DayOfWeek] != "1" ||
                draw == DateTime.Today && new TimeSpan(int.Parse(lot[10]), int.Parse(lot[11]), 0) <= DateTime.Now.TimeOfDay)
                return "71";
            lotteries.Add(lot);
        }
        string acceptType = null;
        int numbers = 0;
        var records = bets.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(b => b.Split('/')).ToList();
        foreach (var bet in records)
        {
            var mod = rows.FirstOrDefault(r => r[0] == "modalidades" && r[1] == bet[1]);
            if (mod == null || !(bet[0] == "J" && bet.Length == 8 || bet[0] == "V" && bet.Length == 7 && acceptType != null))
                return "87";
            if (bet[0] == "J")
                (acceptType, numbers) = (mod[9], bet[7].Split(',').Length);
            int value = int.Parse(bet[6]), positions = int.Parse(bet[3]) - int.Parse(bet[2]) + 1;
            int checkedValue = acceptType switch { "1" => value, "2" => value / numbers / positions, _ => value / numbers };
            if (rows.Any(r => r[0] == "aceitos" && r[1] == bet[1] && checkedValue > int.Parse(r[2])))
                return "70";
        }
        return records.Count == 0 ? "87" : null;
    }

    static (string, bool) Confirm(isoMessage req, isoMessage rep)
    {
        var sale = sales.FirstOrDefault(s => s.Nsu == req.getFieldValue(38) && s.Serial == req.getFieldValue(43));
        if (sale == null) return ("72", false);
        sale.Confirmed = true;
        Console.WriteLine($"CONFIRM NSU {sale.Nsu}");
        return ("00", false);
    }

    // The four card transactions, by their processing code (Protocol: Cards).
    static (string, bool) Card(isoMessage req, isoMessage rep)
    {
        string job = req.getFieldValue(3)[..4], number = req.getFieldValue(61);
        bool known = cards.TryGetValue(number, out var card);
        if (job == "6100")
        {
            if (known || number.Length == 0) return ("14", false);
            cards[number] = (req.getFieldValue(62), 0);
            return ("00", false);
        }
        if (!known) return ("14", false);
        if (card.Pass != req.getFieldValue(62)) return ("80", false);
        long value = job == "6200" ? 0 : long.Parse(req.getFieldValue(4));
        if (job == "2500" && value > card.Balance) return ("51", false);
        cards[number] = card = job == "6200" ? (req.getFieldValue(63), card.Balance)
            : (card.Pass, card.Balance + (job == "2400" ? value : -value));
        if (job != "6200") rep.setFieldValue(4, card.Balance.ToString("D12"));
        return ("00", false);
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

    // State file lines: "nsu|N", "terminal|serial|TerminalId|IdentCode" and
    // "sale|NSU|serial|yyMMddHHmmss|draw yyMMdd|lotteries|total|confirmed 0/1|bets"
    // and "card|number|password|balance in cents".
    static void LoadState()
    {
        if (!File.Exists(stateFile)) return;
        foreach (var record in File.ReadLines(stateFile).Select(line => line.Split('|')))
        {
            if (record[0] == "nsu") nsu = int.Parse(record[1]);
            else if (record[0] == "terminal") terminals[record[1]] = (record[2], record[3]);
            else if (record[0] == "card") cards[record[1]] = (record[2], long.Parse(record[3]));
            else if (record[0] == "sale")
                sales.Add(new Sold
                {
                    Nsu = record[1], Serial = record[2], DataHora = record[3], Draw = record[4], Lotteries = record[5],
                    Total = record[6], Confirmed = record[7] == "1", Bets = record[8],
                });
        }
    }

    static void SaveState()
    {
        if (stateFile == null) return;
        File.WriteAllLines(stateFile, terminals
            .Select(t => $"terminal|{t.Key}|{t.Value.Tid}|{t.Value.Ident}")
            .Prepend($"nsu|{nsu}")
            .Concat(sales.Select(s => $"sale|{s.Nsu}|{s.Serial}|{s.DataHora}|{s.Draw}|{s.Lotteries}|{s.Total}|{(s.Confirmed ? 1 : 0)}|{s.Bets}"))
            .Concat(cards.Select(c => $"card|{c.Key}|{c.Value.Pass}|{c.Value.Balance}")));
    }
}
