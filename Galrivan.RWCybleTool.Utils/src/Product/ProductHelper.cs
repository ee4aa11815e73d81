/*
 * Maps raw product identifiers to ProductType and FrameManager.Norm values, and maps those values
 * to localized display strings from the resource tables. The byte and name lookups check against
 * the members of the ProductType enum. The version lookups combine a version byte with a
 * manufacturer code, given as a number or as three letters, and fall back to Unknown for any pair
 * that is not listed. ToString(product, norm) chooses between the norm string and the product
 * string, so one MBusCybleV2 type can be shown under several norm names.
 */
using System;
using System.Linq;
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Product
{
    public static class ProductHelper
    {
        /// <summary>
        /// Returns Unknown unless some enum member's byte value equals val, so a byte that matches
        /// no member never becomes an undefined enum value.
        /// </summary>
        public static ProductType ProductType(byte val)
        {
            if (Enum.GetValues(typeof(ProductType)).Cast<ProductType>().All(arg => (byte)arg != val))
            {
                return Product.ProductType.Unknown;
            }
            return (ProductType)val;

        }

        public static ProductType ProductType(string value)
        {
            // Matching is exact and case-sensitive against member names. FirstOrDefault gives the
            // enum's zero value when nothing matches, so the check below sends both a failed match
            // and any member whose value casts to byte 0 to Unknown.
            var p = Enum.GetValues(typeof(ProductType)).Cast<ProductType>().FirstOrDefault(arg => arg.ToString() == value);
            if ((byte)p == 0)
            {
                return Product.ProductType.Unknown;
            }
            return p;
        }



        /// <summary>
        /// Version bytes 0x09 and 0x0c give CfEcho2 and Echodis for any manufacturer and are tested
        /// first. Every other version maps only under one of the three listed manufacturer codes.
        /// Example: version 0x30 with manufacturer 0x2697 gives IntelisRf, while 0x30 with 0x477
        /// gives Unknown.
        /// </summary>
        public static ProductType VersionToProduct(byte version, int manufacturer)
        {
            if (version == 0x09)
	        {
                return Product.ProductType.CfEcho2;
	        }
            if (version == 0x0c)
	        {
                return Product.ProductType.Echodis;
	        }

            if (manufacturer == 0x477)
	        {
                if (version == 0x14)
	            {
                    return Product.ProductType.MBusCybleV2;
	            }

	        } else if (manufacturer == 0x2697)
	        {
                // Under 0x2697, versions 0x14, 0x28, 0x23 and 0x40 all give MBusCybleV2, and
                // VersionToNorm tells them apart by norm.
                if (version == 0x14)
                {
                    return Product.ProductType.MBusCybleV2;
                }
                if (version == 0x28)
                {
                    return Product.ProductType.MBusCybleV2;
                }
                if (version == 0x23)
                {
                    return Product.ProductType.MBusCybleV2;
                }
                if (version == 0x30)
                {
                    return Product.ProductType.IntelisRf;
                }
                if (version == 0x32)
                {
                    return Product.ProductType.IntelisMBus;
                }
                if (version == 0x40)
                {
                    return Product.ProductType.MBusCybleV2;
                }
                if (version == 0x41)
                {
                    return Product.ProductType.InteliswMBus;
                }
	           
	        } else if (manufacturer == 0x2692)
	        {
                if (version == 0x14)
                {
                    return Product.ProductType.CybleSC;
                }
	        }
            return Product.ProductType.Unknown;
        }

        /// <summary>
        /// Matches the MBusCybleV2 versions of VersionToProduct: 0x14 under 0x477 or 0x2697 gives
        /// MBus, and 0x28, 0x23 and 0x40 under 0x2697 give Oms, Dsmr2 and Dsmr4. Intelis versions
        /// and all others give Unknown.
        /// </summary>
        public static FrameManager.Norm VersionToNorm(byte version, int manufacturer)
        {
            if (manufacturer == 0x477)
	        {
                if (version == 0x14)
                {
                    return FrameManager.Norm.MBus;
                }

	        } else if (manufacturer == 0x2697)
	        {
                if (version == 0x14)
                {
                    return FrameManager.Norm.MBus;
                }
                if (version == 0x28)
                {
                    return FrameManager.Norm.Oms;
                }
                if (version == 0x23)
                {
                    return FrameManager.Norm.Dsmr2;
                }
                if (version == 0x40)
                {
                    return FrameManager.Norm.Dsmr4;
                }
	        }
            return FrameManager.Norm.Unknown;
        }


        /// <summary>
        /// Under "ITW" this gives the same four norms as manufacturer 0x2697 in the numeric
        /// overload. Under "ACW", version 0x14 gives MBus1_4 instead of MBus. Comparison is exact
        /// and case-sensitive.
        /// </summary>
        public static FrameManager.Norm VersionToNorm(byte version, string manufacturer)
        {
            if (manufacturer == "ACW")
            {
                if (version == 0x14)
                {
                    return FrameManager.Norm.MBus1_4;
                }

            }
            else if (manufacturer == "ITW")
            {
                if (version == 0x14)
                {
                    return FrameManager.Norm.MBus;
                }
                if (version == 0x28)
                {
                    return FrameManager.Norm.Oms;
                }
                if (version == 0x23)
                {
                    return FrameManager.Norm.Dsmr2;
                }
                if (version == 0x40)
                {
                    return FrameManager.Norm.Dsmr4;
                }
            }
            return FrameManager.Norm.Unknown;
        }


        /// <summary>
        /// Unlisted types, including Unknown, return an empty string. CybleSC is shown with the
        /// Namur resource string.
        /// </summary>
        public static string ToString(ProductType type)
        {
            switch (type)
            {
                case  Product.ProductType.MBusCybleV1_4:
                    return Resources.ResxStrings.ProductTypeMBusV1_4;
                case Product.ProductType.MBusCybleV2:
                    return Resources.ResxStrings.ProductTypeMBusV2;
                case Product.ProductType.IntelisMBus:
                    return Resources.ResxStrings.IntelisMBus;
                case Product.ProductType.IntelisRf:
                    return Resources.ResxStrings.IntelisRf;
                case Product.ProductType.InteliswMBus:
                    return Resources.ResxStrings.InteliswMBus;
                case Product.ProductType.Echodis:
                    return Resources.ResxStrings.Echodis;
                case Product.ProductType.CfEcho2:
                    return Resources.ResxStrings.CfEcho2;
                case Product.ProductType.CybleSC:
                    return Resources.ResxStrings.Namur;
            }
            return string.Empty;
        }

        /// <summary>
        /// Neither VersionToNorm overload returns Galrivan, so that norm gets a label only here.
        /// MBus and MBus1_4 reuse the product-type strings, and Unknown or any other norm gives an
        /// empty string.
        /// </summary>
        public static string ToString(FrameManager.Norm norm)
        {
            switch (norm)
            {
                case FrameManager.Norm.Dsmr2:
                    return Resources.ResxStrings.CybleDsmr2;
                case FrameManager.Norm.Dsmr4:
                    return Resources.ResxStrings.CybleDsmr4;
                case FrameManager.Norm.Galrivan:
                    return Resources.ResxStrings.CybleGalrivan;
                case FrameManager.Norm.MBus:
                    return Resources.ResxStrings.ProductTypeMBusV2;
                case FrameManager.Norm.MBus1_4:
                    return Resources.ResxStrings.ProductTypeMBusV1_4;
                case FrameManager.Norm.Oms:
                    return Resources.ResxStrings.CybleOms;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the same mapping as ToString(ProductType), case for case, and serves as the
        /// fallback of ToString(product, norm).
        /// </summary>
        public static string ProductTypeToString(ProductType product)
        {
            switch (product)
            {
                case Product.ProductType.MBusCybleV2:
                    return Resources.ResxStrings.ProductTypeMBusV2;
                case Product.ProductType.IntelisMBus:
                    return Resources.ResxStrings.IntelisMBus;
                case Product.ProductType.IntelisRf:
                    return Resources.ResxStrings.IntelisRf;
                case Product.ProductType.InteliswMBus:
                    return Resources.ResxStrings.InteliswMBus;
                case Product.ProductType.Echodis:
                    return Resources.ResxStrings.Echodis;
                case Product.ProductType.CfEcho2:
                    return Resources.ResxStrings.CfEcho2;
                case Product.ProductType.CybleSC:
                    return Resources.ResxStrings.Namur;
                case Product.ProductType.MBusCybleV1_4:
                    return Resources.ResxStrings.ProductTypeMBusV1_4;

            }
            return string.Empty;
        }

        /// <summary>
        /// Only MBusCybleV2 is labelled by its norm, because that one type covers several norms.
        /// Example: MBusCybleV2 with Dsmr4 gives the CybleDsmr4 string, while IntelisRf ignores the
        /// norm. MBusCybleV2 with Norm.Unknown gives an empty string.
        /// </summary>
        public static string ToString(ProductType product, FrameManager.Norm norm)
        {
            if (Product.ProductType.MBusCybleV2 == product )
            {
                return ToString(norm);
            }

            return ProductTypeToString(product);         
        }
    }
}
