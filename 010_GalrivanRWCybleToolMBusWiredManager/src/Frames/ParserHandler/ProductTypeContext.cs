using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler
{
    /// <summary>
    /// The product whose frames are being parsed: the one of the last meter that answered, null
    /// before any answer.
    /// </summary>
    public class ProductTypeContext
    {
        private static readonly ProductTypeContext instance = new ProductTypeContext();

        public static ProductTypeContext GetInstance()
        {
            return instance;
        }

        public ProductType? ProductType { get; set; }
    }
}
