/*
 * Converts between strings and fixed-width byte fields of `length` single-byte characters, padding
 * short strings with spaces (0x20). When inverted, which is the default, the first character is
 * stored in the last byte, so both directions walk the buffer from its end; otherwise characters
 * are stored in order. TransformData and the string overloads of TransformValue route through the
 * two Transform overloads, which pick the direction from the inverted flag. Each character is cast
 * to a byte, keeping only its low 8 bits, and each byte is widened back to a char.
 */
using System.Text;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ASCIITransformer : BaseDataTransformer
    {
        private readonly byte length;
        private readonly bool inverted;

        public ASCIITransformer(byte length, bool inverted = true)
        {
            this.length = length;
            this.inverted = inverted;
        }

        public override object TransformData(byte[] data)
        {
            return Transform(data);
        }

        public override byte[] TransformValue(object value)
        {
            // The object must be a string; any other type throws InvalidCastException.
            return TransformValue((string)value);
        }

        public override byte[] TransformValue(string value)
        {
            return Transform(value);
        }

        public byte[] Transform(string value)
        {
            return inverted ? TransformInverted(value) : TransformDirect(value);
        }


        private byte[] TransformInverted(string value)
        {
            var buffer = new byte[length];
            var size = value.Length;
            // With length 4 and "AB", 'A' lands in buffer[3] and 'B' in buffer[2], and the padding
            // loop fills buffer[1] and buffer[0] with spaces. A string longer than length makes
            // the index negative and throws IndexOutOfRangeException.
            for (var i = 0; i < size; i++)
            {
                buffer[length - i - 1] = (byte)value[i];
            }
            // Fill with spaces
            for (var i = size; i < length; i++)
            {
                buffer[length - i - 1] = 0x20;
            }
            return buffer;
        }

        private byte[] TransformDirect(string value)
        {
            var buffer = new byte[length];
            var size = value.Length;
            for (var i = 0; i < size; i++)
            {
                buffer[i] = (byte) value[i];
            }
            // Fill with spaces
            for (var i = size; i < length; i++)
            {
                buffer[i] = 0x20;
            }
            return buffer;
        }

        public string Transform(byte[] data)
        {
            return inverted ? TransformInverted(data) :  TransformDirect(data);
        }

        public string TransformInverted(byte[] data)
        {
            var r = new StringBuilder(length > data.Length ? data.Length : length);
            // Reads from the last used byte back to the first, undoing the inverted layout, so the
            // "AB" example at length 4 returns "AB  " with its padding kept as trailing spaces.
            // Only the first min(length, data.Length) bytes are used.
            for (var i = (Length > data.Length ? data.Length : Length) - 1; i > -1; i--)
            {
                r.Append((char)(data[i]));
            }
            return r.ToString();
        }
        public string TransformDirect(byte[] data)
        {
            var r = new StringBuilder(length > data.Length ? data.Length : length);
            for (var i = 0; i < (Length > data.Length ? data.Length : Length); i++)
            {
                r.Append((char)(data[i]));
            }
            return r.ToString();
        }

        public override byte Length
        {
            get { return length; }
        }
    }
}
