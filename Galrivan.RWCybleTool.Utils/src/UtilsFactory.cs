/*
 * Holds the process-wide factory implementation and frame manager stored by Init, and hands out
 * error managers, product profiles and exporters through static calls. UtilsFactoryImpl receives
 * the error and product managers through its constructor and leaves exporter creation to
 * subclasses.
 */
namespace Galrivan.RWCybleTool.Utils
{
    using System.Diagnostics;
    
    using Galrivan.RWCybleTool.Utils.Export.CsvDatalog;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Exceptions;
    using Galrivan.RWCybleTool.Utils.Product;

    public static class UtilsFactory
    {
        private static UtilsFactoryImpl instance;
        private static IFrameMng frameMng;

        public static void Init(UtilsFactoryImpl inst, IFrameMng frameManager)
        {
            Trace.WriteLine("UtilsFactory.Init");
            instance = inst;
            frameMng = frameManager;
        }

        public static IErrorManager ErrorManager()
        {
            // Returns null before Init, whereas GetProduct and GetExport dereference the instance
            // and throw NullReferenceException if called first. SequencerSgt.NextStep calls
            // Message on this result in its error path.
            return (null == instance) ? null : instance.ErrorManager();
        }

        public static IFrameMng GetFrameManager()
        {
            return frameMng;
        }

        /// <summary>
        /// Without a norm argument, the MBus norm is requested.
        /// </summary>
        public static IProductProfile GetProduct(ProductType productType, FrameManager.Norm norm = FrameManager.Norm.MBus)
        {
            return instance.GetProduct(productType, norm);
        }

        public static IExport GetExport(ProductType productType)
        {
            return instance.GetExport(productType);
        }
    }

    public abstract class UtilsFactoryImpl
    {
        private readonly IProductManager productManager;
        protected readonly IErrorManager errorManager;

        protected UtilsFactoryImpl(IErrorManager error, IProductManager productMng)
        {
            errorManager = error;
            productManager = productMng;
        }
        internal IErrorManager ErrorManager()
        {
            return errorManager;
        }
        public IProductProfile GetProduct(ProductType productType, FrameManager.Norm norm)
        {
            // Delegates to the product manager given to the constructor.
            return productManager.GetProduct(productType, norm);
        }
        public abstract IExport GetExport(ProductType productType);
    }
}
