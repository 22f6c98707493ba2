// isoCore.cs
// iso8583

using System;
using System.Text;
using System.Runtime.CompilerServices;

using iso8583;

namespace iso8583
{
    /// <summary>
    /// Holds the raw header bytes, which are set from a hex string and read back as bytes, hex or a
    /// length.
    /// </summary>
    public class isoHeader
    {
        #region properties
        //Properties
        private byte[] m_headerData;
        #endregion
        #region constructors and destructors
        //Constructors and Destructors
        private ConvertionsHelper.ConvHelper conv = new ConvertionsHelper.ConvHelper();

        public isoHeader()
        {
            // Until setHeader is called, the header is five zero bytes and getHeaderLength returns
            // 5.
            m_headerData = new byte[5];
        }

        public void setHeader(string header)
        {
            // Replaces the whole array, so the reported length afterwards follows whatever
            // Hex2bytes produced from the given string.
            m_headerData = conv.Hex2bytes(header);
        }

        public byte[] getHeaderBYTE()
        {
            // Returns the internal array itself rather than a copy, so a caller that writes into
            // it changes this header.
            return m_headerData;
        }

        public string getHeaderHEX()
        {
            return conv.Bytes2hex(m_headerData, m_headerData.Length, 0);
        }

        public int getHeaderLength()
        {
            return m_headerData.Length;
        }


        //Destructors
        ~isoHeader()
        {
            conv = null;
            m_headerData = null;
            DisposeForce DF = new DisposeForce();
            if (DF != null)
                DF.Dispose();
            DF = null;
        }

        #endregion
    }

    public class DisposeForce
    {
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (disposedValue == false)
            {
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Keeps the bitmap as bytes. Each query or edit expands it to a string of '0' and '1'
    /// characters, works on one character by index, and for edits converts the result back to
    /// bytes.
    /// </summary>
    public class isoBitmap
    {
        #region properties
        //Properties
        private byte[] m_bitmapData;
        #endregion
        #region constructor, destructor and methods
        //Constructor and Destructor
        private ConvertionsHelper.ConvHelper conv = new ConvertionsHelper.ConvHelper();

        public isoBitmap()
        {
            // The default bitmap is 16 zero bytes, with no field bits set.
            m_bitmapData = new byte[16];
        }

        public isoBitmap(string bitmap)
        {
            m_bitmapData = conv.Hex2bytes(bitmap); ;
        }

        /// <summary>
        /// Any field below 2, including 0 or a negative number, reports true without reading the
        /// bitmap. Otherwise character field-1 is tested, so field 1 sits at the leftmost position,
        /// and a field beyond the string's length throws.
        /// </summary>
        public Boolean bitIsSet(int field)
        {
            if (field < 2)
            {
                return true;
            } //Bitmap or Extended Bitmap bits are Set by default
            string BitmapBIN = conv.Hex2bin(conv.Bytes2hex(m_bitmapData, m_bitmapData.Length, 0));
            if (BitmapBIN[field - 1] == '1')
            {
                return true;
            }
            else
                return false;
        }

        public void setBit(int fieldNumber)
        {

            // Fields below 2 are ignored, and the bitmap is left unchanged.
            if (fieldNumber < 2)
            {
                return;
            }
            string Bitmap = conv.Hex2bin(conv.Bytes2hex(m_bitmapData, m_bitmapData.Length, 0));

            // allocate mutableString of StringBuilder class
            StringBuilder ObjNewBitmap = new StringBuilder(Bitmap);
            // apply all the string function

            ObjNewBitmap[fieldNumber - 1] = '1';

            // send StringBuilder to String

            Bitmap = ObjNewBitmap.ToString();

            // The edited binary string is converted back through hex into a new byte array that
            // replaces the old one.
            m_bitmapData = conv.Hex2bytes(conv.Bin2hex(Bitmap));
            //clean up
            ObjNewBitmap.Clear();
            ObjNewBitmap = null;
        }

        public void clearBit(int fieldNumber)
        {
            // Fields below 3 are ignored here, so field 2 can be set by setBit but can never be
            // cleared by this method.
            if (fieldNumber < 3)
            {
                return;
            }
            string Bitmap = conv.Hex2bin(conv.Bytes2hex(m_bitmapData, m_bitmapData.Length, 0));

            // allocate mutableString of StringBuilder class
            StringBuilder ObjNewBitmap = new StringBuilder(Bitmap);
            // apply all the string function

            ObjNewBitmap[fieldNumber - 1] = '0';

            // send StringBuilder to String

            Bitmap = ObjNewBitmap.ToString();

            m_bitmapData = conv.Hex2bytes(conv.Bin2hex(Bitmap));
            //clean up
            ObjNewBitmap.Clear();
            ObjNewBitmap = null;
        }
        public string getBitmapHEX()
        {
            // Returns the current bitmap bytes as hex, reflecting every setBit and clearBit made
            // so far.
            return conv.Bytes2hex(m_bitmapData, m_bitmapData.Length, 0);
        }

        //Desctructor
        ~isoBitmap()
        {
            conv = null;
            m_bitmapData = null;
            DisposeForce DF = new DisposeForce();
            if (DF != null)
                DF.Dispose();
            DF = null;
            GC.Collect();
        }
        #endregion
    }
}
