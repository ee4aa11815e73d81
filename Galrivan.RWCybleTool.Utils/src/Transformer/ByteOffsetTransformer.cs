/*
 * Maps a one-byte field to a value shifted by a fixed offset: decoding adds the offset, and
 * encoding subtracts it and checks that the result fits in a byte.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ByteOffsetTransformer : BaseDataTransformer
    {
        const int LENGTH = 1;

        readonly short offset;

        public ByteOffsetTransformer(short offset)
        {
            this.offset = offset;
        }

        public override object TransformData(byte[] data)
        {
            // The sum is cast to byte, so it wraps modulo 256.
            return (byte) (data[0] + offset);
        }

        public override byte[] TransformValue(object value)
        {
            // Only a boxed int unboxes here; any other boxed type throws InvalidCastException.
            uint intValue = (uint)(int)value;
            // Negative inputs keep only their low byte, so -1 becomes 255; with LENGTH 1 the
            // widening loop never runs.
            if ((int)value < 0)
            {
                var mask = 0xFFu;
                for (var i = 1; i < LENGTH; i++)
                {
                    mask = (mask << 8) | 0xFF;
                }
                intValue &= mask;
            }
            // Results below zero are clamped to 0. With offset 10, 25 encodes as 15, and 5 encodes
            // as 0, which decodes back as 10. A result above 255 throws OverflowException.
            intValue = offset > intValue ? 0 : (uint)(intValue - offset);
            Overflow(intValue);

            var retVal = new byte[LENGTH];

            for (var i = 0; i < LENGTH; i++)
            {
                retVal[i] = (byte)((intValue >> (i * 8)) & 0xFF);
            }
            return retVal;
        }

        public override byte[] TransformValue(string value)
        {
            return TransformValue(int.Parse(value));
        }

        void Overflow(uint value)
        {
            var max = (long)0xFF;
            if (value > max)
                throw new OverflowException();
        }

        public override byte Length
        {
            get { return LENGTH; }
        }
    }
}
