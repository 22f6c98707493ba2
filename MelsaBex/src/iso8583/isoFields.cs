// The one ISO 8583 field table, shared by the app and the LotteryHost stand-in (which links this file).
namespace iso8583
{
    /// <summary>
    /// One field: n = BCD digits (2 per byte, left nibble 0 when odd), ans = Latin-1 text (1 byte per
    /// char). Prefix 0 = fixed Length; 2 = LLVAR (1-byte BCD length); 3 = LLLVAR (2-byte BCD length),
    /// Length then being the maximum. Nominal is what getFieldLength reports when it differs.
    /// </summary>
    public sealed record isoField(int No, bool Numeric, int Length, int Prefix = 0, int Nominal = 0)
    {
        public int DefinedLength => Nominal > 0 ? Nominal : Length;
    }

    public static class isoFields
    {
        public static readonly IReadOnlyDictionary<int, isoField> Table = new[]
        {
            new isoField(0, true, 4),           // MTI
            new isoField(3, true, 6),           // processing code: [4] force operation, [5] more follows
            new isoField(4, true, 12),          // amount in cents
            new isoField(7, true, 10),          // transmission MMddHHmmss
            new isoField(11, true, 6),          // NSU/STAN
            new isoField(12, true, 6),          // local time HHmmss
            new isoField(13, true, 4),          // local date MMdd
            new isoField(14, true, 6),          // report date yyMMdd
            new isoField(38, false, 6),         // host NSU
            new isoField(39, false, 2),         // response code
            new isoField(41, false, 8),         // terminal id
            new isoField(42, false, 15),        // ident/seller code
            new isoField(43, false, 10),        // serial number
            new isoField(44, false, 25, 2, 5),  // "0" + collector code
            new isoField(52, false, 25, 2, 20), // ICCID
            new isoField(56, false, 99, 2, 32), // winners check
            new isoField(60, false, 999, 3, 9), // app version
            new isoField(61, false, 999, 3),    // lottery ids / cash data
            new isoField(62, false, 999, 3),    // date / poule date
            new isoField(63, false, 999, 3),    // table / report data, multi-part above 999
        }.ToDictionary(f => f.No);
    }
}
