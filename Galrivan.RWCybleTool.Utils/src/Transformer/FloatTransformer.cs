/*
 * Maps a 4-byte field to a single-precision float through BitConverter in host byte order. The
 * object overload needs a boxed float, and text is parsed with the current culture before
 * encoding.
 */
using System;
using System.Text;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class FloatTransformer : BaseDataTransformer
    {
        public override object TransformData(byte[] dataBytes)
        {
            return BitConverter.ToSingle(dataBytes, 0);
        }

        public override byte[] TransformValue(object value)
        {
            return BitConverter.GetBytes((float) value);
        }

        public override byte[] TransformValue(string value)
        {
            return TransformValue(Single.Parse(value));
        }

        public override byte Length
        {
            get { return 4; }
        }
    }
}
