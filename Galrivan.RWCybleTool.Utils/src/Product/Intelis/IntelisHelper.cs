/*
 * Reports a product type as Intelis only for the MBus, Rf and wMBus variants, and every other
 * type, including Unknown, gives false. The device overload reads only miu.ProductType.
 */
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Utils.Product.Intelis
{
    public static class IntelisHelper
    {
        public static bool IsIntelis(ProductType product)
        {
            switch (product)
            {
                case ProductType.IntelisMBus:
                case ProductType.IntelisRf:
                case ProductType.InteliswMBus:
                    return true;
                default:
                    break;
            }
            return false;
        }

        public static bool IsIntelis(ICyble miu)
        {
            return IsIntelis(miu.ProductType);
        }
    }
}
