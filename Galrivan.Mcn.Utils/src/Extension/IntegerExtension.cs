namespace Galrivan.Mcn.Utils.Extension
{
    /// <summary>
    /// Conversions of integers to the byte forms of M-Bus frames.
    /// </summary>
    public static class IntegerExtension
    {
        /// <summary>
        /// Packed BCD of the given size, least significant byte first: 1234 on 2 bytes gives
        /// {0x34, 0x12}. Digits beyond the size are dropped.
        /// </summary>
        public static byte[] IntegerToBcd(this int value, int size)
        {
            var result = new byte[size];
            for (var i = 0; i < size; i++)
            {
                result[i] = (byte)(((value / 10 % 10) << 4) | (value % 10));
                value /= 100;
            }

            return result;
        }

        /// <summary>
        /// The given number of bits of the value (one 0 or 1 per byte), least significant bit
        /// first.
        /// </summary>
        public static byte[] ConvertIntToBits(this int value, int count)
        {
            var bits = new byte[count];
            for (var i = 0; i < count; i++)
            {
                bits[i] = (byte)((value >> i) & 1);
            }

            return bits;
        }
    }
}
