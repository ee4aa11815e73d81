/*
 * Resolves a product profile from a product type and a FrameManager norm.
 */
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Product
{
    public interface IProductManager
    {
        IProductProfile GetProduct(ProductType product, FrameManager.Norm norm);
    }
}
