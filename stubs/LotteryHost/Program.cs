// Stand-in for the back-end lottery host: answers the terminal's ISO 8583 requests and serves the update files.
/*
Protocol (fixed here once; the app and this host both follow it)

  Wire: one request per TCP connection, one reply. [2-byte big-endian length][body], body <= 4096 bytes.
    body = header 60 00 01 00 00 | MTI (2 bytes BCD) | 64-bit bitmap (8 bytes) | fields in ascending order.
    Field table: MelsaBex/src/iso8583/isoFields.cs. n = BCD (2 digits a byte, left nibble 0 when odd),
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
    reply:   the sale is confirmed (again is fine); 72 (NSU_INVALIDO) when this terminal (43) made no such sale;
             74 (PULE JA CANCELADA) when it was cancelled.
  The host keeps every sale (NSU, serial, date, draw date, lotteries, total, bets, confirmed, cancelled) in its state.
  REPEAT_SALE 0200 / 220000 (follow-up 220001)
    request: 38 the NSU of a sale (of any terminal); 14 the date it was sold, yyMMdd.
    reply:   61 its lotteries and 62 its draw date (as SALE's request); 63 its bets in SALE's 63 format, at most
             999 chars a reply: with the more digit 1 the terminal asks 220001 (same 38 and 14) for the rest.
             The terminal sells them again as a new ticket (SALE).
    refusals: 72 (NSU_INVALIDO) when no sale has that NSU and date; 74 (PULE JA CANCELADA) when it was cancelled.
  CANCEL 0400 / 410000
    request: 38 the NSU of a sale of this terminal (43).
    reply:   63 the cancel receipt's lines (\n): PULE, sale date, draw date, lotteries, value, cancel date and time.
    refusals: 72 (NSU_INVALIDO) when this terminal made no such sale; 74 (PULE JA CANCELADA) when it was cancelled.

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

  RELEASE_CASH 0200 / 230000 (a cash movement)
    request: 4 the amount in cents; 61 (13 chars) the cash type, 2 digits (01 ENTRADA, 02 SAIDA, 03 COBRANCA,
             04 PAGAMENTO, 05 PAGTO_HAVER, 06 COBRANCA_DEVE) + the collector's code, space-padded to 6 + his
             password, space-padded to 4 + "1" on a collector terminal ("0" and the code and password blank
             otherwise); 42 the terminal's IdentCode, or on a collector terminal that reads it the seller's code.
    checks:  amount above 0 (else 68 VALOR_INVALIDO); type 01-06 and 61 as above (else 87); on a collector
             terminal the code and password one of the collector records (else 62 COBRADOR_INVALIDO).
    reply:   62 the movement's date and time yyMMddHHmmss. The host keeps every movement (NSU, serial, date,
             type, amount, 42, collector code) in its state.
  Reports 0500: the reply's 63 is the report's printable text, lines ending in \n, of this terminal's (43)
    sales, cancels and cash movements. The types marked "parts" give it in parts of whole lines, at most 999
    bytes each, with the more digit 1 while more follows; the terminal asks for the next one with the
    same code ending in 1 (the rest is kept per serial). The others give the lines that fit in one reply.
    Dates yyMMdd; a sale counts on its draw date (62 of SALE) or on the day it was sold, as said.
    REPORT_RESULTS  510000 parts  14 draw date; 61 lotteries (two-digit ids; none: those drawn that weekday);
                                  62 today. Each lottery with this terminal's tickets for it (the host keeps
                                  no draw results: "SEM RESULTADO NO SERVIDOR").
    FULL_TRANS      520000 parts  62 first and 14 last day sold: each sale (marked CANCELADA when cancelled)
                                  and cash movement by day and time, then the totals.
    LEAF            530000 parts  14 draw date; 62 today. The bets of that draw, lottery by lottery, ticket by
                                  ticket, one line per number (its share of the game's value), vales on theirs.
    SETTLE          540000        today's totals.
    PARTIAL_RESUME  550000 parts  as RESULTS: for each lottery the stakes by modality and the tickets' total.
    EXTRACT         560000        the balance, then each day's, newest first.
    WINNERS         570000        14 draw date; 61 lotteries as RESULTS; 62 today: the tickets of each lottery
                                  checked, none a winner (no draw results). With 56 (config HoldPrize) one
                                  ticket: 11 its NSU (of any terminal), 56 "0" + the TerminalId of the
                                  terminal that sold it (may be left out) + its sale's date and time
                                  yyMMddHHmmss (its security code, both in its QR code), right-padded with '0'
                                  to 32: its NSU, draw date, lotteries, total and "NAO PREMIADA".
                                  refusals: 72 no such NSU; 73 (CODIGO DE SEGURANCA INVALIDO) 56 is not its
                                  code; 74 it was cancelled.
    RECEIVING_LIST  581000 parts  today's totals of every terminal with movement, and what is left to collect
                                  (the balance less the COBRANCA movements).
    GENERAL_TRANS   590000        14 day sold; 62 today: that day's sales by lottery, then its totals.
    Totals: VENDAS (all sales), CANCELAMENTOS, each cash type, SALDO = sales not cancelled + ENTRADA - SAIDA.
    Cancelled tickets are left out of the draw reports (results, leaf, partial, winners).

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
    collector|Code|Password                     the host's own (never sent): a collector and his password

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
    // serial -> the rest of a report answered in parts
    static readonly Dictionary<string, string> pendingReports = new();
    static readonly List<Sold> sales = new();
    // card number -> its password and balance in cents
    static readonly Dictionary<string, (string Pass, long Balance)> cards = new();
    // collector code -> his password (collector records of the data file); the cash movements (state lines)
    static readonly Dictionary<string, string> collectors = new();
    static readonly List<string> cashMoves = new();

    sealed class Sold
    {
        public string Nsu, Serial, DataHora, Draw, Lotteries, Total, Bets;
        public bool Confirmed, Cancelled;
    }

    // One handler per processing code (first 4 digits): fills the reply, returns (field 39, more follows).
    static readonly Dictionary<string, Func<isoMessage, isoMessage, (string, bool)>> handlers = new()
    {
        ["8100"] = (req, rep) => Init(req, rep, collector: false),
        ["8200"] = (req, rep) => Init(req, rep, collector: true),
        ["2100"] = Sale,
        ["3100"] = Confirm,
        ["2200"] = Repeat,
        ["4100"] = Cancel,
        ["6100"] = Card,
        ["2400"] = Card,
        ["2500"] = Card,
        ["6200"] = Card,
        ["2300"] = Cash,
        ["5100"] = Report, ["5200"] = Report, ["5300"] = Report, ["5400"] = Report, ["5500"] = Report,
        ["5600"] = Report, ["5700"] = Report, ["5810"] = Report, ["5900"] = Report,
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

        // Comment lines (#), blank lines and the host's own collector records of the data file are not served.
        foreach (var c in File.ReadLines(tablesFile).Where(l => l.StartsWith("collector|")).Select(l => l.TrimEnd('\r').Split('|')))
            collectors[c[1].TrimStart('0')] = c[2];
        tables = string.Concat(File.ReadLines(tablesFile, Encoding.UTF8)
            .Where(line => line.Trim().Length > 0 && !line.StartsWith('#') && !line.StartsWith("collector|"))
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
        if (sale.Cancelled) return ("74", false);
        sale.Confirmed = true;
        Console.WriteLine($"CONFIRM NSU {sale.Nsu}");
        return ("00", false);
    }

    // A sold ticket's bets, to be sold again (Protocol: REPEAT_SALE).
    static (string, bool) Repeat(isoMessage req, isoMessage rep)
    {
        var sale = sales.FirstOrDefault(s => s.Nsu == req.getFieldValue(38) && s.DataHora.StartsWith(req.getFieldValue(14)));
        if (sale == null || req.getFieldValue(14).Length != 6) return ("72", false);
        if (sale.Cancelled) return ("74", false);
        bool followUp = req.getFieldValue(3).EndsWith('1');
        rep.setFieldValue(61, sale.Lotteries);
        rep.setFieldValue(62, sale.Draw);
        rep.setFieldValue(63, followUp ? sale.Bets[Math.Min(999, sale.Bets.Length)..] : sale.Bets[..Math.Min(999, sale.Bets.Length)]);
        Console.WriteLine($"REPEAT NSU {sale.Nsu}");
        return ("00", !followUp && sale.Bets.Length > 999);
    }

    // A ticket cancelled, and its receipt (Protocol: CANCEL).
    static (string, bool) Cancel(isoMessage req, isoMessage rep)
    {
        var sale = sales.FirstOrDefault(s => s.Nsu == req.getFieldValue(38) && s.Serial == req.getFieldValue(43));
        if (sale == null) return ("72", false);
        if (sale.Cancelled) return ("74", false);
        sale.Cancelled = true;
        var rows = tables.Split('\n').Select(line => line.Split('|')).ToList();
        string Date(string yyMMdd) => $"{yyMMdd[4..6]}/{yyMMdd[2..4]}/20{yyMMdd[..2]}";
        long total = long.Parse(sale.Total);
        rep.setFieldValue(63, string.Join("\n", new[]
            {
                $"PULE {sale.Nsu}",
                $"VENDA {Date(sale.DataHora)} {sale.DataHora[6..8]}:{sale.DataHora[8..10]}:{sale.DataHora[10..12]}",
                $"SORTEIO {Date(sale.Draw)}",
            }
            .Concat(sale.Lotteries.Chunk(2).Select(id => rows.First(r => r[0] == "loterias" && int.Parse(r[1]) == int.Parse(id))[2]))
            .Append($"VALOR R$ {total / 100},{total % 100:D2}")
            .Append($"CANCELADA EM {DateTime.Now:dd/MM/yyyy HH:mm:ss}")));
        Console.WriteLine($"CANCEL NSU {sale.Nsu}");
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

    // A cash movement (Protocol: RELEASE_CASH).
    static (string, bool) Cash(isoMessage req, isoMessage rep)
    {
        string data = req.getFieldValue(61);
        if (!long.TryParse(req.getFieldValue(4), out long amount) || amount <= 0) return ("68", false);
        if (data.Length != 13 || !int.TryParse(data[..2], out int type) || type < 1 || type > 6 || data[12] is not ('0' or '1'))
            return ("87", false);
        string code = data[2..8].Trim(), when = DateTime.Now.ToString("yyMMddHHmmss");
        if (data[12] == '1' && collectors.GetValueOrDefault(code.TrimStart('0')) != data[8..12].Trim()) return ("62", false);
        cashMoves.Add($"{rep.getFieldValue(38)}|{req.getFieldValue(43)}|{when}|{data[..2]}|{amount}|{req.getFieldValue(42)}|{code}");
        rep.setFieldValue(62, when);
        Console.WriteLine($"CASH NSU {rep.getFieldValue(38)} type {data[..2]} amount {amount} 42 {req.getFieldValue(42)} collector {code}");
        return ("00", false);
    }

    // A report (Protocol: Reports): its text lines in 63; a type that allows a follow-up gives them in parts of
    // whole lines, the rest kept per serial for the request ending in 1; the others give the lines that fit.
    static (string, bool) Report(isoMessage req, isoMessage rep)
    {
        string serial = req.getFieldValue(43), code = req.getFieldValue(3), text;
        if (code.EndsWith('1'))
            text = pendingReports.GetValueOrDefault(serial, "");
        else
        {
            var lines = ReportLines(code[..4], req, out string refusal);
            if (refusal != null) return (refusal, false);
            text = string.Concat(lines.Select(l => l + "\n"));
        }
        pendingReports.Remove(serial);
        int cut = text.Length <= 999 ? text.Length : text.LastIndexOf('\n', 998) + 1;
        bool more = cut < text.Length && code[..4] is "5100" or "5200" or "5300" or "5500" or "5810";
        if (more) pendingReports[serial] = text[cut..];
        rep.setFieldValue(63, text[..cut]);
        Console.WriteLine($"REPORT {code} {text[..cut].Count(c => c == '\n')} lines{(more ? ", more follows" : "")}");
        return ("00", more);
    }

    static readonly string[] cashTypes = { "", "ENTRADA", "SAIDA", "COBRANCA", "PAGAMENTO", "PAGTO HAVER", "COBRANCA DEVE" };

    static List<string> ReportLines(string job, isoMessage req, out string refusal)
    {
        refusal = null;
        string serial = req.getFieldValue(43), day14 = req.getFieldValue(14);
        var date = day14.Length == 6 ? Day(day14) : DateTime.Today;
        var mine = sales.Where(s => s.Serial == serial).ToList();
        var moves = cashMoves.Select(m => m.Split('|')).Where(m => m[1] == serial).ToList();
        var drawn = mine.Where(s => s.Draw == day14 && !s.Cancelled).ToList();
        var lines = new List<string>();
        switch (job)
        {
            case "5100":   // RESULTS: the draws of the date, with this terminal's tickets for each
                lines.AddRange(new[] { "RESULTADOS", $"{date:dd/MM/yyyy}" });
                foreach (var lot in Lotteries(req.getFieldValue(61), date))
                {
                    var sold = drawn.Where(s => HasLottery(s, lot)).ToList();
                    lines.AddRange(new[] { "", lot[2], "SEM RESULTADO NO SERVIDOR", $"PULES {sold.Count} {Money(sold.Sum(PerLottery))}" });
                    lines.AddRange(sold.Select(s => $"PULE {s.Nsu} {Money(PerLottery(s))}"));
                }
                break;
            case "5200":   // FULL_TRANS: every transaction from 62 to 14, by day
            {
                var from = Day(req.getFieldValue(62));
                lines.AddRange(new[] { "MOVIMENTO DIARIO", $"{from:dd/MM/yyyy} A {date:dd/MM/yyyy}" });
                var period = mine.Where(s => Day(s.DataHora) >= from && Day(s.DataHora) <= date).ToList();
                var periodMoves = moves.Where(m => Day(m[2]) >= from && Day(m[2]) <= date).ToList();
                var events = period.Select(s => (When: s.DataHora, Text: $"VENDA {s.Nsu} {Value(long.Parse(s.Total))}{(s.Cancelled ? "\nCANCELADA" : "")}"))
                    .Concat(periodMoves.Select(m => (When: m[2], Text: $"{cashTypes[int.Parse(m[3])]} {m[0]} {Value(long.Parse(m[4]))}")));
                foreach (var day in events.OrderBy(e => e.When).GroupBy(e => Day(e.When)))
                {
                    lines.AddRange(new[] { "", $"{day.Key:dd/MM/yyyy}" });
                    lines.AddRange(day.Select(e => $"{Time(e.When)} {e.Text}"));
                }
                lines.Add("");
                lines.AddRange(Totals(period, periodMoves));
                break;
            }
            case "5300":   // LEAF: the bets of the date's draws, number by number, by lottery
                lines.AddRange(new[] { "FOLHINHA", $"{date:dd/MM/yyyy}" });
                foreach (var lot in Lotteries("", date).Where(l => drawn.Any(s => HasLottery(s, l))))
                {
                    lines.AddRange(new[] { "", lot[2] });
                    foreach (var s in drawn.Where(s => HasLottery(s, lot)))
                    {
                        lines.Add($"PULE {s.Nsu}");
                        foreach (var bet in Bets(s))
                            lines.AddRange(bet.Numbers.Length == 0
                                ? new[] { $"  V {bet.Mod} {bet.Place} {Money(bet.Value)}" }
                                : bet.Numbers.Select(n => $"{n} {bet.Mod} {bet.Place} {Money(bet.Value / bet.Numbers.Length)}"));
                    }
                    lines.Add($"TOTAL {Money(drawn.Where(s => HasLottery(s, lot)).Sum(PerLottery))}");
                }
                break;
            case "5400":   // SETTLE: today's totals
                lines.AddRange(new[] { "FECHAMENTO", $"{DateTime.Now:dd/MM/yyyy HH:mm}" });
                lines.AddRange(Totals(mine.Where(s => Day(s.DataHora) == DateTime.Today), moves.Where(m => Day(m[2]) == DateTime.Today)));
                break;
            case "5500":   // PARTIAL_RESUME: the date's draws, the stakes by modality
                lines.AddRange(new[] { "RESUMO PARCIAL", $"{date:dd/MM/yyyy}" });
                foreach (var lot in Lotteries(req.getFieldValue(61), date))
                {
                    var sold = drawn.Where(s => HasLottery(s, lot)).ToList();
                    lines.AddRange(new[] { "", lot[2] });
                    lines.AddRange(sold.SelectMany(Bets).GroupBy(b => b.Mod)
                        .Select(g => $"{g.Key} {g.Count()} {Money(g.Sum(b => b.Value))}"));
                    lines.Add($"PULES {sold.Count} {Money(sold.Sum(PerLottery))}");
                }
                break;
            case "5600":   // EXTRACT: the balance, then each day's, newest first
                lines.AddRange(new[] { "EXTRATO", $"{DateTime.Now:dd/MM/yyyy HH:mm}" });
                lines.Add($"SALDO {Money(Balance(mine, moves))}");
                foreach (var day in mine.Select(s => Day(s.DataHora)).Concat(moves.Select(m => Day(m[2]))).Distinct().OrderDescending())
                    lines.Add($"{day:dd/MM/yyyy} {Money(Balance(mine.Where(s => Day(s.DataHora) == day), moves.Where(m => Day(m[2]) == day)))}");
                break;
            case "5700":   // WINNERS: with 56, the ticket of NSU 11 and its security code; else the date's draws
                lines.AddRange(new[] { "PULES PREMIADAS", $"{date:dd/MM/yyyy}" });
                if (req.getFieldValue(56).Length > 0)
                {
                    var ticket = sales.FirstOrDefault(s => s.Nsu == req.getFieldValue(11));
                    string seg = req.getFieldValue(56)[1..], tid = terminals.GetValueOrDefault(ticket?.Serial ?? "").Tid;
                    refusal = ticket == null ? "72" : !seg.StartsWith(tid + ticket.DataHora) && !seg.StartsWith(ticket.DataHora) ? "73"
                        : ticket.Cancelled ? "74" : null;
                    if (refusal != null) return lines;
                    lines.AddRange(new[] { $"PULE {ticket.Nsu}", $"SORTEIO {Day(ticket.Draw):dd/MM/yyyy}" });
                    lines.AddRange(ticket.Lotteries.Chunk(2).Select(id => LotteryName(new string(id))));
                    lines.AddRange(new[] { $"TOTAL {Money(long.Parse(ticket.Total))}", "NAO PREMIADA" });
                    break;
                }
                foreach (var lot in Lotteries(req.getFieldValue(61), date))
                    lines.AddRange(new[] { "", lot[2], $"PULES CONFERIDAS {drawn.Count(s => HasLottery(s, lot))}", "NENHUMA PULE PREMIADA" });
                break;
            case "5810":   // RECEIVING_LIST: today's balance of each terminal, what is left to collect
                lines.AddRange(new[] { "COBRANCA", $"{DateTime.Now:dd/MM/yyyy HH:mm}" });
                foreach (var (term, ids) in terminals)
                {
                    var sold = sales.Where(s => s.Serial == term && Day(s.DataHora) == DateTime.Today).ToList();
                    var paid = cashMoves.Select(m => m.Split('|')).Where(m => m[1] == term && Day(m[2]) == DateTime.Today).ToList();
                    if (sold.Count + paid.Count == 0) continue;
                    lines.AddRange(new[] { "", $"TERMINAL {ids.Tid}" });
                    lines.AddRange(Totals(sold, paid));
                    lines.Add($"A RECEBER {Money(Balance(sold, paid) - paid.Where(m => m[3] == "03").Sum(m => long.Parse(m[4])))}");
                }
                break;
            case "5900":   // GENERAL_TRANS: the date's sales by lottery and the date's totals
                lines.AddRange(new[] { "MOVIMENTO GERAL", $"{date:dd/MM/yyyy}" });
                var ofDay = mine.Where(s => Day(s.DataHora) == date).ToList();
                var valid = ofDay.Where(s => !s.Cancelled).ToList();
                foreach (var lot in Rows("loterias").Where(l => valid.Any(s => HasLottery(s, l))))
                    lines.AddRange(new[] { lot[2], $"PULES {valid.Count(s => HasLottery(s, lot))} {Money(valid.Where(s => HasLottery(s, lot)).Sum(PerLottery))}" });
                lines.Add("");
                lines.AddRange(Totals(ofDay, moves.Where(m => Day(m[2]) == date)));
                break;
        }
        return lines;
    }

    // Totals of sales, cancels and cash movements, and the balance: sales not cancelled + ENTRADA - SAIDA (the
    // other cash types are listed).
    static IEnumerable<string> Totals(IEnumerable<Sold> sold, IEnumerable<string[]> moves) =>
        moves.GroupBy(m => int.Parse(m[3])).OrderBy(g => g.Key)
            .Select(g => $"{cashTypes[g.Key]} {g.Count()} {Money(g.Sum(m => long.Parse(m[4])))}")
            .Prepend($"CANCELAMENTOS {sold.Count(s => s.Cancelled)} {Money(sold.Where(s => s.Cancelled).Sum(s => long.Parse(s.Total)))}")
            .Prepend($"VENDAS {sold.Count()} {Money(sold.Sum(s => long.Parse(s.Total)))}")
            .Append($"SALDO {Money(Balance(sold, moves))}");

    static long Balance(IEnumerable<Sold> sold, IEnumerable<string[]> moves) => sold.Where(s => !s.Cancelled).Sum(s => long.Parse(s.Total))
        + moves.Sum(m => m[3] == "01" ? long.Parse(m[4]) : m[3] == "02" ? -long.Parse(m[4]) : 0);

    // The lotteries asked for (61, two-digit ids), or those drawn on the date's weekday.
    static IEnumerable<string[]> Lotteries(string ids, DateTime date) => ids.Length > 0
        ? ids.Chunk(2).Select(id => Rows("loterias").FirstOrDefault(l => int.Parse(l[1]) == int.Parse(id)) ?? new[] { "", new string(id), new string(id) })
        : Rows("loterias").Where(l => l[3 + (int)date.DayOfWeek] == "1");

    static string LotteryName(string id) => Lotteries(id, DateTime.Today).First()[2];

    static bool HasLottery(Sold s, string[] lot) => s.Lotteries.Chunk(2).Any(id => int.Parse(id) == int.Parse(lot[1]));

    static long PerLottery(Sold s) => long.Parse(s.Total) / Math.Max(1, s.Lotteries.Length / 2);

    // The games and vales of a sale (the SALE bets): modality, colocação, value in cents for one lottery, numbers.
    static IEnumerable<(string Mod, string Place, long Value, string[] Numbers)> Bets(Sold s) =>
        s.Bets.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(b => b.Split('/')).Select(b => (
            Rows("modalidades").FirstOrDefault(m => m[1] == b[1])?[2] ?? b[1],
            b[2] == b[3] ? b[2] + "P" : b[2] + "ao" + b[3],
            long.Parse(b[6]),
            b[0] == "J" ? b[7].Split(',') : Array.Empty<string>()));

    static List<string[]> Rows(string tag) => tables.Split('\n').Select(l => l.Split('|')).Where(r => r[0] == tag).ToList();

    static DateTime Day(string yyMMdd) => DateTime.ParseExact(yyMMdd[..6], "yyMMdd", System.Globalization.CultureInfo.InvariantCulture);

    static string Time(string yyMMddHHmmss) => $"{yyMMddHHmmss[6..8]}:{yyMMddHHmmss[8..10]}";

    static string Money(long cents) => "R$ " + Value(cents);

    static string Value(long cents) => (cents / 100m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');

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
    // "sale|NSU|serial|yyMMddHHmmss|draw yyMMdd|lotteries|total|confirmed 0/1|bets|cancelled 0/1"
    // and "card|number|password|balance in cents"
    // and "cash|NSU|serial|yyMMddHHmmss|type|amount in cents|field 42|collector code (empty on a seller terminal)".
    static void LoadState()
    {
        if (!File.Exists(stateFile)) return;
        foreach (var record in File.ReadLines(stateFile).Select(line => line.Split('|')))
        {
            if (record[0] == "nsu") nsu = int.Parse(record[1]);
            else if (record[0] == "terminal") terminals[record[1]] = (record[2], record[3]);
            else if (record[0] == "card") cards[record[1]] = (record[2], long.Parse(record[3]));
            else if (record[0] == "cash") cashMoves.Add(string.Join('|', record[1..]));
            else if (record[0] == "sale")
                sales.Add(new Sold
                {
                    Nsu = record[1], Serial = record[2], DataHora = record[3], Draw = record[4], Lotteries = record[5],
                    Total = record[6], Confirmed = record[7] == "1", Bets = record[8], Cancelled = record.ElementAtOrDefault(9) == "1",
                });
        }
    }

    static void SaveState()
    {
        if (stateFile == null) return;
        File.WriteAllLines(stateFile, terminals
            .Select(t => $"terminal|{t.Key}|{t.Value.Tid}|{t.Value.Ident}")
            .Prepend($"nsu|{nsu}")
            .Concat(sales.Select(s => $"sale|{s.Nsu}|{s.Serial}|{s.DataHora}|{s.Draw}|{s.Lotteries}|{s.Total}|{(s.Confirmed ? 1 : 0)}|{s.Bets}|{(s.Cancelled ? 1 : 0)}"))
            .Concat(cards.Select(c => $"card|{c.Key}|{c.Value.Pass}|{c.Value.Balance}"))
            .Concat(cashMoves.Select(m => "cash|" + m)));
    }
}
