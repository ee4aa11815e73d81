/*
 * Ties an object to a product type and lets it export XML and an XML template, name XML elements
 * and apply named value updates.
 */
using System.Xml.Linq;
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.Xml
{
    public interface IToXml
    {
        ProductType ProductType { get; }

        string ToXml();

        string ToXmlTemplate();

        string XmlGroupName { get; }

        string XmlGetName(XElement elem);

        void XmlUpdate(string name, string value);
    }
}
