using System;
using System.Text;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// Conversions between values and the 32 raw bits of a parameter. Unsigned values are kept as
    /// they are, signed ones as two's complement and floats as IEEE-754 single bits.
    /// </summary>
    public static class RtdbDataConverter
    {
        /// <summary>
        /// Bytes of text one parameter row holds.
        /// </summary>
        private const int BytesPerRow = 4;

        /// <summary>
        /// Rows a name occupies on the board.
        /// </summary>
        private const int StringRows = 8;

        public static RawData ToRaw(this uint value)
        {
            return new RawData(value);
        }

        public static RawData ToRaw(this int value)
        {
            return new RawData(value);
        }

        /// <summary>
        /// Keeps the low 32 bits exactly, e.g. for Unix times.
        /// </summary>
        public static RawData ToRaw(this long value)
        {
            return new RawData(unchecked((uint)value));
        }

        public static RawData ToRaw(this float value)
        {
            return new RawData(BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }

        /// <summary>
        /// Stored as a single-precision float.
        /// </summary>
        public static RawData ToRaw(this double value)
        {
            return ToRaw((float)value);
        }

        /// <summary>
        /// Encodes the row's current value the way its type is carried.
        /// </summary>
        public static RawData ToRaw(this IRtdbRow row)
        {
            var uintRow = row as UIntRtdbRow;
            if (uintRow != null)
            {
                return ToRaw(uintRow.Data);
            }
            var intRow = row as IntRtdbRow;
            if (intRow != null)
            {
                return ToRaw(intRow.Data);
            }
            return ToRaw(((FloatRtdbRow)row).Data);
        }

        public static float ToFloat(RawData raw)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(raw.RawValue), 0);
        }

        /// <summary>
        /// The board's firmware version: major in bits 8-15, minor (0-99) in bits 0-7. The minor
        /// number is written digit by digit, so 0x024D (2, 77) gives "2.7.7".
        /// </summary>
        public static string GetFirmvareVersion(this uint value)
        {
            var major = (value >> 8) & 0xFF;
            var minor = value & 0xFF;
            return string.Format("{0}.{1}.{2}", major, minor / 10, minor % 10);
        }

        /// <summary>
        /// The HAC1 module's version: major in bits 8-15, minor in bits 0-7, so 0x0103 gives "1.3".
        /// </summary>
        public static string GetHAC1FirmvareVersion(this uint value)
        {
            return string.Format("{0}.{1}", (value >> 8) & 0xFF, value & 0xFF);
        }

        /// <summary>
        /// The text held by the given name rows, in row order.
        /// </summary>
        public static string GetString(params uint[] rows)
        {
            return ToUtf8String(rows);
        }

        /// <summary>
        /// Each row holds four UTF-8 bytes, the first in the low byte. Trailing zero bytes end the
        /// text.
        /// </summary>
        public static string ToUtf8String(uint[] rows)
        {
            var bytes = new byte[rows.Length * BytesPerRow];
            for (int i = 0; i < rows.Length; i++)
            {
                for (int b = 0; b < BytesPerRow; b++)
                {
                    bytes[i * BytesPerRow + b] = (byte)(rows[i] >> (8 * b));
                }
            }
            var length = bytes.Length;
            while (length > 0 && bytes[length - 1] == 0)
            {
                length--;
            }
            return Encoding.UTF8.GetString(bytes, 0, length);
        }

        /// <summary>
        /// Packs the text into the eight name rows, the inverse of ToUtf8String. Text longer than
        /// 32 bytes is cut.
        /// </summary>
        public static uint[] Utf8StringToRaw(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            var rows = new uint[StringRows];
            for (int i = 0; i < bytes.Length && i < StringRows * BytesPerRow; i++)
            {
                rows[i / BytesPerRow] |= (uint)bytes[i] << (8 * (i % BytesPerRow));
            }
            return rows;
        }
    }
}
