/*
 * Decides whether an Intelis device has encryption enabled. A device that is not Intelis raises
 * ArgumentOutOfRangeException. Otherwise the result is false when the product profile is not
 * encrypted or data item 3 is null, and true only when that item's text equals "true", ignoring
 * case.
 */
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Product.Intelis;
using Galrivan.RWCybleTool.Utils.Resources;
using System;

namespace Galrivan.RWCybleTool.Utils.Product
{
    public static class IntelisCryptoKeyHelper
    {
        public static bool IsCrypted(ICyble miu)
        {
            if (!IntelisHelper.IsIntelis(miu))
            {
                throw new ArgumentOutOfRangeException("IntelisCryptoKeyHelper->IsCrypted : Device " + miu.Id + " isn't à Intelis device !");
            }

            if (!miu.ProductProfile.IsEncrypted)
            {
                return false;
            }

            var e = miu.GetDataValue(3);

            if (e == null)
            {
                return false;
            }

            return System.Boolean.TrueString.ToLower() == e.ToString().ToLower();
        }
    }
}
