/*
 * FileHelpers converter that parses and formats double fields with CsvConstants.Culture, so
 * reading and writing use the same decimal separator whatever the thread culture.
 */
using FileHelpers;

namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData.Converters
{
    public class DoubleConverter : ConverterBase
    {
        public override object StringToField(string from)
        {
            return double.Parse(from, CsvConstants.Culture);
        }

        public override string FieldToString(object from)
        {
            return ((double) from).ToString(CsvConstants.Culture);
        }
    }
}
