/*
 * FileHelpers field converter that reads and writes DateTime cells with the shared CSV culture.
 * Export and re-import therefore use the same date layout.
 */
using System;
using System.Linq;
using FileHelpers;


namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData.Converters
{
    public class DateTimeConverter : ConverterBase
    {
        #region Method(s)

        public override object StringToField(string from)
        {
            return DateTime.Parse(from, CsvConstants.Culture);
        }

        public override string FieldToString(object from)
        {
            return ((DateTime)from).ToString(CsvConstants.Culture);
        }

        #endregion Method(s)
    }
}
