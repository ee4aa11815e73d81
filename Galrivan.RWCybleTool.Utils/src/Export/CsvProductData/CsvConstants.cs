/*
 * Shared settings for the product CSV export: the missing-value text, the cell separator, the
 * formatting culture and the base file name.
 */
using System.Globalization;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData
{
    public static class CsvConstants
    {
        public const string NoValue = "No value";
        public static string Separator = ",";
        public static CultureInfo Culture = new CultureInfo("en");
        public static string FileName = "ExportProductData";


    }
}
