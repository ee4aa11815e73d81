/*
 * Represents a byte field as a Base64 string and decodes Base64 text back into bytes.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ByteArrayToStringTransformer : BaseDataTransformer
    {
        private readonly byte length;

        public ByteArrayToStringTransformer(byte length)
        {
            this.length = length;
        }

        public override object TransformData(byte[] dataBytes)
        {
            // A one-byte field comes back as the raw byte rather than as a Base64 string.
            if(1 == length)
                return dataBytes[0];

            var input = dataBytes;
            // Longer input is cut to its first length bytes: with length 3, bytes 01 02 03 04 give
            // "AQID". Shorter input is encoded as it is.
            if (dataBytes.Length > length)
            {
                input = new byte[length];
                Array.Copy(dataBytes, input, length);
            }

            return Convert.ToBase64String(input);
        }

        public override byte[] TransformValue(object value)
        {
            return (byte[])value;
        }

        public override byte[] TransformValue(string value)
        {
            // Decoded bytes are returned without checking them against length; invalid Base64
            // throws FormatException.
            return TransformValue(Convert.FromBase64String(value));
        }

        public override byte Length
        {
            get { return length; }
        }
    }
}
