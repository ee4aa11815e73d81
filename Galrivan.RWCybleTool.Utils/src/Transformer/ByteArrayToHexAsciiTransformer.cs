/*
 * Passes raw byte fields through, presenting them as text produced by Utils.Converter and turning
 * such text back into bytes.
 */
using System.Linq;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ByteArrayToHexAsciiTransformer : BaseDataTransformer
    {
        readonly byte length;

        public ByteArrayToHexAsciiTransformer(byte length)
        {
            this.length = length;
        }

        public override object TransformData(byte[] dataBytes)
        {
            // A one-byte field is returned as the raw byte, not as text.
            if (1 == length)
                return dataBytes[0];

            // Longer input is cut to length bytes; shorter input is handed over whole, with no
            // padding.
            return Utils.Converter(dataBytes.Length == length ? dataBytes : dataBytes.Take(length).ToArray());
        }

        public override byte[] TransformValue(object value)
        {
            // No length check is made; the value must already be a byte array.
            return (byte[])value;
        }

        public override byte[] TransformValue(string value)
        {
            return TransformValue(Utils.Converter(value));
        }

        public override byte Length
        {
            get { return length; }
        }
    }
}
