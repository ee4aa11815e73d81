/*
 * Handles a 5-byte type H date by delegating both directions to DateConverterHelper. Only the text
 * overload adds logic, treating "NOW" in any case as Utils.Now() and parsing any other text with
 * DateTime.Parse.
 */
using System;
using Galrivan.RWCybleTool.Utils.Helpers;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class DateTypeHConverter : IDataTransformer
    {
        public virtual object TransformData(byte[] frame)
        {
            return DateConverterHelper.ConvertDateTypeH(frame);
        }

        public virtual byte[] TransformValue(object value)
        {
            return DateConverterHelper.ConvertBackTypeH((DateTime)value);
        }

        public byte[] TransformValue(string value)
        {
            return TransformValue(value.ToUpper() == "NOW" ? Utils.Now() : DateTime.Parse(value));
        }

        public virtual byte Length
        {
            get { return 5; }
        }
    }
}
