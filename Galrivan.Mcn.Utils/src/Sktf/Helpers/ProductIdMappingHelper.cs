/*
 * Deserializes a product id mapping file through XmlSerializer into ProductIdMappingContent, whose
 * root element must be ProductIdMapping, and wraps the result in a ProductIdMappingFile.
 */
using System.IO;
using System.Xml.Serialization;
using Galrivan.Mcn.Utils.ProductIdMapping;

namespace Galrivan.Mcn.Utils.Sktf.Helpers
{
    /// <summary>
    /// Reads product id mapping files.
    /// </summary>
    public static class ProductIdMappingHelper
    {
        public static ProductIdMappingFile LoadMapping(string file)
        {
            // The stream is closed whether deserializing ends or throws.
            using (var stream = File.OpenRead(file))
            {
                return new ProductIdMappingFile
                {
                    ProductIdMapping = (ProductIdMappingContent)new XmlSerializer(typeof(ProductIdMappingContent)).Deserialize(stream)
                };
            }
        }
    }
}
