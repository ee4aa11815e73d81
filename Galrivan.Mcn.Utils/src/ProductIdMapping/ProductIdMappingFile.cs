using System;
using System.Xml.Serialization;

namespace Galrivan.Mcn.Utils.ProductIdMapping
{
    /// <summary>
    /// A product id mapping file: for each product type, the products with their device guid,
    /// serial number and wireless M-Bus address.
    /// </summary>
    public class ProductIdMappingFile
    {
        /// <summary>
        /// Content of the file, under its root element ProductIdMapping
        /// </summary>
        public ProductIdMappingContent ProductIdMapping { get; set; }
    }

    /// <summary>
    /// Root element ProductIdMapping: one Products element by product type.
    /// </summary>
    [XmlRoot("ProductIdMapping")]
    public class ProductIdMappingContent
    {
        [XmlElement("Products")]
        public Products[] Products { get; set; }
    }

    /// <summary>
    /// The products of one type.
    /// </summary>
    public class Products
    {
        [XmlAttribute]
        public ProductType ProductType { get; set; }

        [XmlElement("Product")]
        public Product[] Product { get; set; }
    }

    /// <summary>
    /// A product: its device guid, its serial number and its wireless M-Bus address.
    /// </summary>
    public class Product
    {
        [XmlAttribute]
        public Guid DeviceId { get; set; }

        [XmlAttribute]
        public string SerialNumber { get; set; }

        public WmBusAddress WmBusAddress { get; set; }
    }

    /// <summary>
    /// Wireless M-Bus address: meter id, manufacturer code, version and device type.
    /// </summary>
    public class WmBusAddress
    {
        [XmlAttribute]
        public int MeterId { get; set; }

        [XmlAttribute]
        public int ManufacturerId { get; set; }

        [XmlAttribute]
        public byte Version { get; set; }

        [XmlAttribute]
        public byte DeviceType { get; set; }
    }

    /// <summary>
    /// Types of the products of a mapping file.
    /// </summary>
    public enum ProductType
    {
        Intelis
    }
}
