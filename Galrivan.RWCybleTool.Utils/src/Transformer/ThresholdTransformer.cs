/*
 * Decodes a 2-byte threshold as data[1] times ten to the power data[0]; encoding always throws
 * OverflowException.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ThresholdTransformer : BaseDataTransformer
    {
        public override object TransformData(byte[] data)
        {
            // Exponents above 4 are refused. Bytes 03 07 decode as 7000, and the largest possible
            // result is 255 * 10^4.
            if (data[0] > 4)
                throw new OverflowException();
            return (int)(Math.Pow(10, data[0]) * data[1]);
        }

        public override byte[] TransformValue(object value)
        {
            throw new OverflowException();
        }

        public override byte[] TransformValue(string value)
        {
            return TransformValue(int.Parse(value));
        }

        public override byte Length
        {
            get { return 2; }
        }
    }
}
