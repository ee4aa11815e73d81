/*
 * Adds to IConverter a baud-rate list keyed by int for a product, with the norm set to
 * FrameManager.Norm.Unknown when omitted.
 */
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;


namespace Galrivan.RWCybleTool.Utils.Converters
{
    public interface IBaudrateConverter : IConverter
    {
        Dictionary<int, string> BaudrateList(ProductType product, FrameManager.Norm norm = FrameManager.Norm.Unknown);
    }
}
