using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Product.Intelis;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler
{
    /// <summary>
    /// The configuration family of the meter worked on (the frame manager's current meter), whose
    /// configuration the parsers handle; null when there is none or it has no configuration.
    /// </summary>
    public class ProductTypeContext
    {
        private static readonly ProductTypeContext instance = new ProductTypeContext();

        public static ProductTypeContext GetInstance()
        {
            return instance;
        }

        public ProductType? ProductType
        {
            get
            {
                var miu = FrameManager.Instance == null ? null : CybleManager.GetCyble(FrameManager.Instance.CurrentMiu);
                if (miu == null)
                {
                    return null;
                }
                switch (miu.ProductType)
                {
                    case Utils.Product.ProductType.IntelisRf:
                        return Utils.Product.ProductType.RFMCyble;
                    case Utils.Product.ProductType.CybleSC:
                        return Utils.Product.ProductType.NamurCyble;
                    case Utils.Product.ProductType.MBusCybleV2:
                        return Utils.Product.ProductType.Esmr5Cyble;
                }
                return IntelisHelper.IsIntelis(miu) ? Utils.Product.ProductType.SoantCyble : (ProductType?)null;
            }
        }
    }
}
