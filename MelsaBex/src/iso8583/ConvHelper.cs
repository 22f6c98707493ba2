// Hex/binary text conversions used by isoCore.cs (header and bitmap) and isoMessage (BCD fields).
using System.Text;

namespace ConvertionsHelper
{
    public class ConvHelper
    {
        /// <summary>
        /// Two hex characters per byte, either case: "6000010000" gives 5 bytes. Odd length throws.
        /// </summary>
        public byte[] Hex2bytes(string hex)
        {
            if (hex.Length % 2 != 0) throw new ArgumentException("Hex text of odd length: " + hex);
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// Uppercase hex of data[offset .. offset+length-1].
        /// </summary>
        public string Bytes2hex(byte[] data, int length, int offset)
        {
            return Convert.ToHexString(data, offset, length);
        }

        /// <summary>
        /// Four '0'/'1' characters per hex digit, most significant bit first, leading zeros kept.
        /// </summary>
        public string Hex2bin(string hex)
        {
            var bin = new StringBuilder(hex.Length * 4);
            foreach (char c in hex)
                bin.Append(Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0'));
            return bin.ToString();
        }

        /// <summary>
        /// One uppercase hex digit per 4 bits, nibble by nibble, so any length is kept.
        /// </summary>
        public string Bin2hex(string bin)
        {
            if (bin.Length % 4 != 0) throw new ArgumentException("Binary text not a multiple of 4 bits");
            var hex = new StringBuilder(bin.Length / 4);
            for (int i = 0; i < bin.Length; i += 4)
                hex.Append(Convert.ToInt32(bin.Substring(i, 4), 2).ToString("X"));
            return hex.ToString();
        }
    }
}
