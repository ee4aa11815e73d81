/*
 * Decodes a one-byte field into a product type through ProductHelper.ProductType. Both encoding
 * overloads throw NotSupportedException, so the field can only be read.
 */
using System;
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class ProductTypeTransformer : BaseDataTransformer
    {
        const int LENGTH = 1;

        public override object TransformData(byte[] data)
        {
            return ProductHelper.ProductType(data[0]);
        }

        public override byte[] TransformValue(object value)
        {
            throw new NotSupportedException();
        }

        public override byte[] TransformValue(string value)
        {
            throw new NotSupportedException();
        }

        public override byte Length
        {
            get { return LENGTH; }
        }            
    }
}
