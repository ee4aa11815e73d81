/*
 * Handles an unsigned little-endian field of size bytes that starts at byte position inside a
 * frame of length bytes. Encoding zeroes the rest of the frame, and Overflow limits values to what
 * size bytes can hold.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class IntegerPartialTransformer : BaseDataTransformer
    {
        readonly int length;
        readonly int position;
        readonly int size;

        public IntegerPartialTransformer(int length, int position, int size)
        {
            this.length = length;
            this.position = position;
            this.size = size;
        }

        public override object TransformData(byte[] data)
        {
            // These two shortcuts return a raw byte, not an int.
            if (1 == length)
                return data[0];

            if (1 == size)
                return data[position];

            // With length 4, position 1, size 2 and frame 00 34 12 00, the bytes 34 12 are copied
            // into 34 12 00 00 and read as 0x1234 in host byte order. A slice longer than 4 bytes
            // is read only up to its first 4.
            var dst = new byte[Math.Max(size, 4)];
            Array.Copy(data, position, dst, 0, size);

            // ToInt32 needs at least 4 bytes, so a smaller slice is zero-padded above.
            return BitConverter.ToInt32(dst, 0);
        }

        public override byte[] TransformValue(object value)
        {
            uint intValue = (uint)(int)value;
            // Negative values keep only their low size bytes, so -1 with size 2 becomes 0xFFFF.
            if ((int)value < 0)
            {
                var mask = 0xFFu;
                for (var i = 1; i < size; i++)
                {
                    mask = (mask << 8) | 0xFF;
                }
                intValue &= mask;
            }

            Overflow(intValue);
            var retVal = new byte[length];

            var j = 0;
            for (; j < position; j++)
            {
                retVal[j] = 0;
            }
            // Bytes go out least significant first, so the 0x1234 example encodes back to 00 34 12
            // 00. Writing stops at length even if the field would run past the frame.
            for (; j - position < size && j < length; j++)
            {
                retVal[j] = (byte)((intValue >> ((j - position) * 8)) & 0xFF);
            }
            for (; j < length; j++)
            {
                retVal[j] = 0;
            }
            return retVal;
        }

        public override byte[] TransformValue(string value)
        {
            return TransformValue(int.Parse(value));
        }

        protected void Overflow(uint value)
        {
            // Size 1 allows 0-255 and size 2 allows 0-65535.
            var max = (1L << (size * 8)) - 1;
            if (value > max)
                throw new OverflowException();
        }

        public override byte Length
        {
            get { return (byte)length; }
        }
    }
}
