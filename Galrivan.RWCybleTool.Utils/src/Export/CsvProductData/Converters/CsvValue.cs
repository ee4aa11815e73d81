/*
 * Turns a product data value into one CSV cell. Null becomes an empty cell. Float, double and
 * decimal are formatted with the invariant culture, so the decimal mark is always a dot. Any other
 * value uses its own ToString.
 */
using System;
using System.Globalization;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData.Converters
{
    public class CsvValue
    {
        public static string ToString(ICyble miu, Int32 index, Boolean mustBeText = false)
        {
            return ValueToString(miu.GetDataValue(index));
        }

        public static string ValueToString(object value)
        {
            if (value == null) { return string.Empty; }

            string valueTxt;
            if (value is float)
            {
                valueTxt = ((float)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is double)
            {
                valueTxt = ((double)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is decimal)
            {
                valueTxt = ((decimal)value).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                valueTxt = value.ToString();
            }

            // Commas would split the cell at the export separator, so each one is replaced by a
            // hyphen. For example, the text "A,B" is written as "A-B".
            return string.IsNullOrEmpty(valueTxt) ? string.Empty : valueTxt.Replace(',', '-');
        }
    }
}
