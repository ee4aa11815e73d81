/*
 * Encodes and decodes a one-byte BCD field through the shared Utils BCD helpers, narrowing the
 * decoded value to a byte.
 */
namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class BCD2Transformer : BaseDataTransformer
    {
        const int length = 1;

        public override object TransformData(byte[] buffer)
        {
            return (byte) (Utils.FromBcdToInt(buffer, Length));
        }

        public override byte[] TransformValue(object value)
        {
            return Utils.FromIntToBcd(value, Length);
        }

        public override byte[] TransformValue(string value)
        {
            // Text is parsed as ulong, so the boxed value passed on is a ulong, and non-numeric
            // text throws FormatException.
            return TransformValue(ulong.Parse(value));
        }

        public override byte Length
        {
            get { return length ;}
        }
    }
}
