using System.Security;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.Export
{
    /// <summary>
    /// Writes parameter values as the XML elements of the reading and parameters log files:
    /// &lt;ShortName value="..." /&gt;, with oldvalue added for a pending update.
    /// </summary>
    public class XmlDumperManager
    {
        private static readonly XmlDumperManager instance = new XmlDumperManager();

        private XmlDumperManager()
        {
        }

        public static XmlDumperManager GetInstance()
        {
            return instance;
        }

        public string Dump(string shortName, string value)
        {
            return string.Format("<{0} value=\"{1}\" /> ", shortName, SecurityElement.Escape(value));
        }

        /// <summary>
        /// The value of the parameter of the given id in a frame of the product.
        /// </summary>
        public string Dump(ProductType product, int id, string shortName, string value)
        {
            return Dump(shortName, value);
        }

        /// <summary>
        /// A parameter with a pending update is written with its new value and its old one.
        /// </summary>
        public string Dump(ProductType product, IDataParameter parameter)
        {
            if (!parameter.ToUpdate)
            {
                return Dump(product, parameter.Id, parameter.ShortName, parameter.Value);
            }

            return string.Format("<{0} value=\"{1}\" oldvalue=\"{2}\" /> ", parameter.ShortName,
                SecurityElement.Escape(parameter.Update), SecurityElement.Escape(parameter.Value));
        }
    }
}
