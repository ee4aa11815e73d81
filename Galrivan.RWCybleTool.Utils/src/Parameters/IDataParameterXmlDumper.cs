/*
 * Renders as XML text, per product type, a parameter's update, the parameter itself, or a given
 * id, short name and value.
 */
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.Parameters
{
    public interface IDataParameterXmlDumper
    {
        string DumpUpdateToXml(ProductType product, IDataParameter parameter);

        string DumpToXml(ProductType product, IDataParameter parameter);

        string DumpValueToXml(ProductType product, int id, string shortName, string value);
    }
}
