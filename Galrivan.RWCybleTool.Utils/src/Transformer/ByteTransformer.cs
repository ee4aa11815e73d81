/*
 * Converts between a single raw byte and an int value, checking the range when encoding.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ByteTransformer : BaseDataTransformer
    {
        const int LENGTH = 1;

        public override object TransformData(byte[] data)
        {
            // Returns the byte itself, boxed as a byte and not as an int.
            return data[0];
        }

        public override byte[] TransformValue(object value)
        {
            uint intValue = (uint)(int)value;
            // Negative values are reduced to their low byte, so -1 encodes as 0xFF and reads back
            // as 255.
            if ((int)value < 0)
            {
                var mask = 0xFFu;
                for (var i = 1; i < LENGTH; i++)
                {
                    mask = (mask << 8) | 0xFF;
                }
                intValue &= mask;
            }
            // Values above 255, such as 256, throw OverflowException.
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
