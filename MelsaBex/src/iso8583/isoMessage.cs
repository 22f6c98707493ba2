// ISO 8583 message: 5-byte header, MTI, 64-bit bitmap and the fields of isoFields, packed with a 2-byte length.
using System.Text;

namespace iso8583
{
    public class isoMessage
    {
        private const string DefaultHeader = "6000010000";
        private static readonly Encoding Latin1 = Encoding.Latin1;
        private readonly ConvertionsHelper.ConvHelper conv = new ConvertionsHelper.ConvHelper();
        // Field values by number; 0 is the MTI.
        private readonly SortedDictionary<int, string> values = new SortedDictionary<int, string>();
        internal isoHeader msgHeader = new isoHeader();
        internal isoBitmap msgBitmap = EmptyBitmap();

        public isoMessage()
        {
            msgHeader.setHeader(DefaultHeader);
        }

        private static isoBitmap EmptyBitmap() => new isoBitmap("0000000000000000");

        private static isoField Def(int field) =>
            isoFields.Table.TryGetValue(field, out var def) ? def : throw new ArgumentException($"ISO field {field} is not defined");

        /// <summary>
        /// null or "" clears the field. Fixed fields are padded (n: left '0', ans: right ' ');
        /// an undefined field, an over-long value or a non-digit in an n field throws ArgumentException.
        /// </summary>
        public void setFieldValue(int field, string value)
        {
            var def = Def(field);
            if (string.IsNullOrEmpty(value))
            {
                values.Remove(field);
                msgBitmap.clearBit(field);
                return;
            }
            if (value.Length > def.Length)
                throw new ArgumentException($"ISO field {field}: value longer than {def.Length}");
            if (def.Numeric && !value.All(char.IsAsciiDigit))
                throw new ArgumentException($"ISO field {field}: digits only");
            if (def.Prefix == 0)
                value = def.Numeric ? value.PadLeft(def.Length, '0') : value.PadRight(def.Length);
            values[field] = value;
            msgBitmap.setBit(field);
        }

        /// <summary>
        /// The value, or "" when the field is absent (never null). Field 0 is the MTI.
        /// </summary>
        public string getFieldValue(int field)
        {
            return values.TryGetValue(field, out var value) ? value : "";
        }

        /// <summary>
        /// The defined length in characters (38 gives 6, 41 gives 8, 42 gives 15, 44 gives 5).
        /// </summary>
        public int getFieldLength(int field)
        {
            return Def(field).DefinedLength;
        }

        /// <summary>
        /// Wire bytes: 2-byte big-endian length of what follows, header, MTI, bitmap, fields in order.
        /// </summary>
        public byte[] packForTransmission()
        {
            var body = new MemoryStream();
            body.Write(msgHeader.getHeaderBYTE());
            Encode(body, Def(0), values.TryGetValue(0, out var mti) ? mti : "0000");
            body.Write(conv.Hex2bytes(msgBitmap.getBitmapHEX()));
            foreach (var (field, value) in values)
                if (field > 1) Encode(body, Def(field), value);

            int n = (int)body.Length;
            var wire = new byte[n + 2];
            wire[0] = (byte)(n >> 8);
            wire[1] = (byte)n;
            body.ToArray().CopyTo(wire, 2);
            return wire;
        }

        /// <summary>
        /// Reads a message starting at the header (length already taken off); trailing bytes are
        /// ignored. Earlier values are cleared first. Returns false, leaving the message empty, when
        /// the data is short, malformed or sets a field the table does not define.
        /// </summary>
        public bool Parse(byte[] data)
        {
            ClearFieldList();
            try
            {
                int pos = 0, headerLength = msgHeader.getHeaderLength();
                var header = conv.Bytes2hex(data, headerLength, pos);
                pos += headerLength;
                var fields = new SortedDictionary<int, string> { [0] = Decode(Def(0), data, ref pos) };
                var bitmap = new isoBitmap(conv.Bytes2hex(data, 8, pos));
                pos += 8;
                if ((data[pos - 8] & 0x80) != 0) return Fail(); // no secondary bitmap: every field is below 64
                for (int field = 2; field <= 64; field++)
                {
                    if (!bitmap.bitIsSet(field)) continue;
                    if (!isoFields.Table.TryGetValue(field, out var def)) return Fail();
                    fields[field] = Decode(def, data, ref pos);
                }
                msgHeader.setHeader(header);
                msgBitmap = bitmap;
                foreach (var (field, value) in fields) values[field] = value;
                return true;
            }
            catch (Exception)
            {
                return Fail();
            }
        }

        private bool Fail()
        {
            ClearFieldList();
            return false;
        }

        /// <summary>
        /// Clears every value and the bitmap; the header and field table stay.
        /// </summary>
        public void ClearFieldList()
        {
            foreach (int field in values.Keys)
                msgBitmap.clearBit(field);
            values.Clear();
        }

        private void Encode(Stream output, isoField def, string value)
        {
            if (def.Prefix > 0)
                output.Write(conv.Hex2bytes(value.Length.ToString(def.Prefix == 2 ? "D2" : "D4")));
            output.Write(def.Numeric
                ? conv.Hex2bytes(value.Length % 2 == 0 ? value : "0" + value)
                : Latin1.GetBytes(value));
        }

        private string Decode(isoField def, byte[] data, ref int pos)
        {
            int length = def.Length;
            if (def.Prefix > 0)
            {
                int prefixBytes = def.Prefix == 2 ? 1 : 2;
                length = int.Parse(Digits(conv.Bytes2hex(data, prefixBytes, pos)));
                pos += prefixBytes;
                if (length > def.Length) throw new FormatException($"ISO field {def.No} too long");
            }
            string value;
            if (def.Numeric)
            {
                int bytes = (length + 1) / 2;
                value = Digits(conv.Bytes2hex(data, bytes, pos)).Substring(length % 2);
                pos += bytes;
            }
            else
            {
                if (pos + length > data.Length) throw new FormatException("Message too short");
                value = Latin1.GetString(data, pos, length);
                pos += length;
            }
            return value;
        }

        private static string Digits(string text) =>
            text.All(char.IsAsciiDigit) ? text : throw new FormatException("Not BCD: " + text);
    }

    /// <summary>
    /// The shared receive message (SocketConnection parses every reply into it).
    /// </summary>
    public static class AppISO8583
    {
        public static isoMessage _iso8583;

        public static void InitFields()
        {
            _iso8583 = new isoMessage();
        }
    }

    /// <summary>
    /// The send message; Init gives a fresh one for every request, so no field leaks between them.
    /// </summary>
    public static class MsgISOs
    {
        public static isoMessage _ISO8583_SEND;

        public static void Init()
        {
            _ISO8583_SEND = new isoMessage();
        }
    }
}
