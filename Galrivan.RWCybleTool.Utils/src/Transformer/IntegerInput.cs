/*
 * Parses user text as an int, either decimal or hex with a leading x or X. It checks the number
 * against an inclusive min..max range and hands the boxed int to the wrapped transformer for
 * encoding.
 */
using System;
using System.Globalization;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class IntegerInput : IDataInput
    {
        private readonly IDataTransformer transformer;
        private readonly int min;
        private readonly int max;

        public int MaxValue
        {
            get { return max; }
        }

        public IDataTransformer Transformer
        {
            get { return transformer; }
        }

        public IntegerInput(IDataTransformer trans, int min, int max)
        {
            transformer = trans;
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// The lower bound defaults to 0.
        /// </summary>
        public IntegerInput(IDataTransformer trans, int max)
        {
            transformer = trans;
            min = 0;
            this.max = max;
        }

        public byte[] Transform(string value)
        {
            int intValue;
            // value[0] is read first, so an empty string throws IndexOutOfRangeException. Hex text
            // is read as a 32-bit pattern: "xFF" gives 255, and "xFFFFFFFF" gives -1, which a zero
            // minimum then rejects.
            if ((value[0] == 'x') || (value[0] == 'X'))
            {
                value = value.Substring(1);
                intValue = int.Parse(value, NumberStyles.HexNumber);
            }
            else
            {
                intValue = int.Parse(value);
            }

            if ((min > intValue) || (max < intValue))
                throw new ArgumentOutOfRangeException();

            return transformer.TransformValue(intValue);
        }
    }
}
