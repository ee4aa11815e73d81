/*
 * Writes rows of values to a delimited text file, building all the text in memory and then writing
 * it in one go. The delimiter is the list separator of the user default culture, read through
 * reflection at the start of every Export and kept in a static field that the private helpers
 * read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Galrivan.RWCybleTool.Utils.Export.CsvDatalog
{
    public class CsvHelper
    {
        private static CultureInfo defaultUser;

        public static void Export(string path, IList<IList<object>> values, bool append = true)
        {
            // Must run before WriteLine, because GetDelimiter reads this field.
            defaultUser = GetDefaultCulture();

            var stringBuilder = new StringBuilder();
            foreach(var value in values)
            {
                WriteLine(stringBuilder, value);
            }

            // Uses code page 1252; append defaults to true, so repeated exports add lines to the
            // end of an existing file.
            using (var sw = new StreamWriter(path, append, Encoding.GetEncoding(1252)) )
            {
                sw.Write(stringBuilder.ToString());
            }  
        }

        private static void WriteLine(StringBuilder stringBuilder, IEnumerable<object> line)
        {
            foreach (var o in line)
            {
                AddData(stringBuilder, o);
            }
            stringBuilder.AppendLine();
        }

        private static void AddData(StringBuilder stringBuilder, object data)
        {
            string stringData = data.ToString();
            if (data is DateTime)
            {
                // DateTime values use a fixed year-month-day, 24-hour pattern; every other value
                // uses its own ToString.
                stringData = ((DateTime)data).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
            }

            stringBuilder.Append(stringData);
            // A delimiter follows every value, the last one included: values "a" and 1 with
            // separator ";" give the line "a;1;".
            stringBuilder.Append(GetDelimiter());
        }

        private static string GetDelimiter()
        {
            return defaultUser.TextInfo.ListSeparator;
        }

        private static CultureInfo GetDefaultCulture()
        {
            // Reads a non-public static property of CultureInfo by name; IgnoreCase accepts any
            // casing of that name.
            var cultureProperty = typeof(CultureInfo).GetProperty("UserDefaultCulture",
                     BindingFlags.NonPublic |
                     BindingFlags.Static | BindingFlags.IgnoreCase);
            return ((CultureInfo)(cultureProperty.GetValue(null, null)));
        }
    }
}
