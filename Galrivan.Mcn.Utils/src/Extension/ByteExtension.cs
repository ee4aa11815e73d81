using System;
using System.Linq;

namespace Galrivan.Mcn.Utils.Extension
{
    /// <summary>
    /// Conversions of bytes and byte arrays as M-Bus frames hold them: least significant byte
    /// first.
    /// </summary>
    public static class ByteExtension
    {
        /// <summary>
        /// Copy of the array cut or padded with zeros to the given size; the first bytes are kept.
        /// </summary>
        public static byte[] AdjustSize(this byte[] bytes, int size)
        {
            var result = new byte[size];
            Array.Copy(bytes, result, Math.Min(size, bytes.Length));
            return result;
        }

        /// <summary>
        /// Whether the bit of the given rank (0 = least significant) is set.
        /// </summary>
        public static bool IsBitSet(this byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        /// <summary>
        /// Manufacturer code of 2 bytes as its 3 letters: three 5-bit letters, 1 for 'A'; the top
        /// bit of the second byte is not part of the code.
        /// </summary>
        public static string ByteToStringID(this byte[] bytes)
        {
            var id = bytes[0] | ((bytes[1] & 0x7F) << 8);
            return new string(new[]
            {
                (char)(((id >> 10) & 0x1F) + 64),
                (char)(((id >> 5) & 0x1F) + 64),
                (char)((id & 0x1F) + 64)
            });
        }

        /// <summary>
        /// Packed BCD, least significant byte first: {0x34, 0x12} gives 1234.
        /// </summary>
        public static int BcdToInteger(this byte[] bytes)
        {
            var result = 0;
            for (var i = bytes.Length - 1; i >= 0; i--)
            {
                result = result * 100 + (bytes[i] >> 4) * 10 + (bytes[i] & 0x0F);
            }

            return result;
        }

        /// <summary>
        /// Unsigned number of up to 8 bytes, least significant byte first.
        /// </summary>
        public static ulong BytesToUnsignedLong(this byte[] bytes)
        {
            return BitConverter.ToUInt64(bytes.AdjustSize(8), 0);
        }

        /// <summary>
        /// Integer from an array of bits (one 0 or 1 per byte), least significant bit first.
        /// </summary>
        public static int ConvertBitsToInt(this byte[] bits)
        {
            return bits.Select((bit, rank) => bit != 0 ? 1 << rank : 0).Sum();
        }
    }
}
