namespace Galrivan.RWCybleTool.Manager.Utils
{
    using Galrivan.RWCybleTool.Manager.Utils.Frames.Data;
    using Galrivan.RWCybleTool.Manager.Utils.Model;
    using Galrivan.RWCybleTool.Utils.Converters;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Product;

    /// <summary>
    /// Init must run before the product lookups, which throw NullReferenceException without it.
    /// The licence does not depend on the products: one Licence for the whole run, read from the
    /// licensing on first use.
    /// </summary>
    public static class ManagerFactory
    {
        private static ManagerFactoryBase instance;
        private static Licence licence;

        public static bool IsInitialized
        {
            get { return instance != null; }
        }

        public static void Init(ManagerFactoryBase inst)
        {
            instance = inst;
        }

        public static Licence License()
        {
            return licence ?? (licence = new LicenseHelper().GetLicence());
        }

        public static IDataDictionary DataDictionary()
        {
            return instance.DataDictionary();
        }

        public static IDataDictionary DataDictionary(ProductType productType, FrameManager.Norm norm)
        {
            return instance.DataDictionary(productType, norm);
        }

        public static IParametersConfig ParametersConfig(ProductType productType)
        {
            return instance.ParametersConfig(productType);
        }

        public static IVolumeConverter VolumeConverter()
        {
            return instance.VolumeConverter();
        }
    }

    /// <summary>
    /// The product knowledge of a way of communicating (wired M-Bus for this program): data
    /// names, parameter references and volume conversion.
    /// </summary>
    public abstract class ManagerFactoryBase
    {
        public abstract IDataDictionary DataDictionary();

        public abstract IDataDictionary DataDictionary(ProductType productType, FrameManager.Norm norm);

        public abstract IParametersConfig ParametersConfig(ProductType productType);

        public abstract IVolumeConverter VolumeConverter();
    }
}
