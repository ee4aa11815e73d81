/*
 * Treats a text parameter as modified only when its value and pending update still differ, by
 * ordinal comparison, after trailing whitespace is removed.
 */
using Galrivan.RWCybleTool.Utils.Converters;
using System;


namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public class TextWithTrimViewDataParameter : ViewDataParameter
    {
        public TextWithTrimViewDataParameter(IDataParameter param) :
            base(param)
        {
        }

        public override bool IsModified()
        {
            return (string.CompareOrdinal(
                Value.TrimEnd(),
                Update.TrimEnd()) != 0);
        }
    }
}
