/*
 * Converts between ints and unsigned little-endian fields of length bytes. Decoding cuts the input
 * to length bytes and picks a reader by length. Encoding masks negatives to the field width,
 * checks the range with Overflow and writes the bytes least significant first.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class IntegerTransformer : BaseDataTransformer
    {
        readonly int length;       

        public IntegerTransformer(int length)
        {
            this.length = length;
        }        

        public override object TransformData(byte[] data)
        {
            // A one-byte field comes back as a byte; the other lengths return an int.
            if (1 == length)
                return data[0];

            var input = data;
            if (data.Length > length)
            {
                input = new byte[length];
                Array.Copy(data, input, length);
            }

            
            if (4 == length)
                return BitConverter.ToInt32(input, 0);
            // Shifts of 16 and 8 assemble 3 bytes by hand, so 01 02 03 gives 0x030201 = 197121.
            if (3 == length)
                return (data[2] << (4 * 4)) + (data[1] << (2 * 4)) + data[0];
            if (2 == length)
                return (int)BitConverter.ToUInt16(input, 0);

            
            // A length not handled above decodes only the first byte.
            return (int)data[0];

        }

        public override byte[] TransformValue(object value)
        {
            var intValue = (uint) (int) value;
            // For length 2, -2 is masked to 0xFFFE and written as FE FF.
            if ((int) value < 0)
            {
                var mask = 0xFFu;
                for (var i = 1; i < length; i++)
                {
                    mask = (mask << 8) | 0xFF;
                }
                intValue &= mask;
            }                

            Overflow(intValue);
            var retVal = new byte[length];

            for (var i = 0; i < length; i++)
            {
                retVal[i] = (byte) ((intValue >> (i*8)) & 0xFF);
            }            
            return retVal;
        }

        public override byte[] TransformValue(string value)
        {
            // Null or empty text encodes as 0.
            var input = string.IsNullOrEmpty(value) ? 0 : int.Parse(value);

            return TransformValue(input);
        }

        protected void Overflow(uint value)
        {
            // The limit is 2^(8*length) - 1; for length 4 it is 0xFFFFFFFF, so every uint passes.
            var max = (1L << (length*8))-1;
            if (value > max)
                throw new OverflowException();
        }

        public override byte Length
        {
            get { return (byte) length; }
        }
    }
}
