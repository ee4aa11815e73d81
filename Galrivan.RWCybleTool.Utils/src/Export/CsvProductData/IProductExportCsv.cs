/*
 * Adds a key string to the inherited CSV header and Init members.
 */
namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData
{
    public interface IProductExportCsv : IDataBlocExportCsv
    {
        string GetKey();
    }
}
