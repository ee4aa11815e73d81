/*
 * Converts between numbers and BCD fields of 1 to 8 bytes, leaving the digit packing to the Utils
 * BCD helpers; the constructor rejects any other length with an Exception.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class BCDTransformer : BaseDataTransformer
    {
        readonly int length;

        public BCDTransformer(int length)
        {
            if (length < 1 || length > 8)
                throw new Exception(string.Format("BCDTransformer Error with length = {0}", length));

            this.length = length;
        }

        public override object TransformData(byte[] buffer)
        {
            // Fields of up to 4 bytes go through FromBcdToInt and longer ones through
            // FromBcdToLong; the (object) cast lets the two branches differ in type, so the boxed
            // type callers get depends on length.
            return length <= 4 ? Utils.FromBcdToInt(buffer, length) : (object)Utils.FromBcdToLong(buffer, length);
        }

        public override byte[] TransformValue(object value)
        {
            return Utils.FromIntToBcd(value, length);
        }

        public override byte[] TransformValue(string value)
        {
            return TransformValue(ulong.Parse(value));
        }

        public override byte Length
        {
            get { return (byte) length; }
        }
    }
}
