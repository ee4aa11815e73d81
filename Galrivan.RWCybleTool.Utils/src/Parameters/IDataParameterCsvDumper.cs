/*
 * Renders as CSV text, per product type, either a parameter's update or a given id, short name and
 * value.
 */
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IDataParameterCsvDumper
    {
        string DumpUpdateToCsv(ProductType product, IDataParameter parameter);

        string DumpValueToCsv(ProductType product, int id, string shortName, string value); 
    }
}
