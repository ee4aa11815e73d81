/*
 * Holds fixed values for the SKTF security code: the company name, a BCD marker byte, the root tag
 * names of the SKTF content, product id mapping and RSA key XML, and the device and product type
 * lists. MappingIdProductTypes holds one element set to ProductType's default value.
 */
using Galrivan.Mcn.Utils.Sktf;
using Galrivan.Mcn.Utils.ProductIdMapping;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Sktf
{
    internal static class Constants
    {
        public const string CompanyName = "Galrivan";
        internal const byte BcdInvalidValue = 254;

        internal const string XmlRootTag = @"SKTFContent";
        internal const string XmlDevicesTag = @"Devices";
        internal const string XmlMappingRootTag = @"ProductIdMapping";
        internal const string XmlRsaKeyRootTag = @"RSAKeyValue";

        internal static readonly SktfDeviceType[] SktfDeviceTypes =
                                                    new SktfDeviceType[]
                                                        {
                                                            SktfDeviceType.Intelis300, 
                                                        };

        internal static readonly ProductType[] MappingIdProductTypes = new ProductType[1];
        
    }
}
