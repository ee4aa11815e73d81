/*
 * Supplies the baud rates offered for a module and the text for a stored rate. The static factory
 * creates a new BaudrateConverterImp on each call. Its constructor fills four dictionaries keyed
 * by the numeric rate, with text from ConfigBaudrate descriptions. BaudrateList chooses one of
 * them by product type and norm, and Description resolves a single rate. The dictionaries are
 * returned as the instance's own objects, so a caller that edits one changes what later calls on
 * that instance see.
 */
namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Collections.Generic;
    using Galrivan.RWCybleTool.Utils.Alarm;
    using Galrivan.RWCybleTool.Utils.Frames;

    /// <summary>
    /// Class BaudrateConverter
    /// </summary>
    public static class BaudrateConverter
    {
        /// <summary>
        /// Variable for baudrate conversion
        /// </summary>
        private static BaudrateConverterImp baudrateConverter;

        /// <summary>
        /// Converter for baudrate
        /// </summary>
        /// <returns>IBaudrateConverter interface</returns>
        public static IBaudrateConverter Converter()
        {
            // A fresh instance is built per call, and the static field only holds the most recent
            // one.
            baudrateConverter = new BaudrateConverterImp();
            return baudrateConverter;
        }
    }
}

/// <summary>
/// Namespace Converters
/// </summary>
namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Collections.Generic;
    using Galrivan.RWCybleTool.Utils.Alarm;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Product;

    /// <summary>
    /// Implementation of IBaudrateConverter
    /// </summary>
    internal class BaudrateConverterImp : IBaudrateConverter
    {
        #region Member Variables
        /// <summary>
        /// Baudrate List
        /// </summary>
        private readonly Dictionary<int, string> baudrateListIntelis;

        /// <summary>
        /// Baudrate List
        /// </summary>
        private readonly Dictionary<int, string> baudrateListMBus;


        /// <summary>
        /// Oms Baudrate List
        /// </summary>
        private readonly Dictionary<int, string> baudrateListOms;


        /// <summary>
        /// Dsmr Baudrate List
        /// </summary>
        private readonly Dictionary<int, string> baudrateListDsmr;
        #endregion Member Variables

        /// <summary>
        /// To Retrieve Baudrate List regarding product and norm
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="norm">Norm</param>
        /// <returns>Baudrate List</returns>
        public Dictionary<int, string> BaudrateList(ProductType product, FrameManager.Norm norm)
        {
            // Only MBusCybleV2 uses the norm argument: Oms gives 300 and 2400, and Dsmr2 or Dsmr4
            // give 2400 alone.
            if (ProductType.MBusCybleV2 == product)
            {
                return this.BaudrateListMBusV2(norm);
            }
            else if(ProductType.IntelisMBus == product || ProductType.IntelisRf == product || 
                    ProductType.InteliswMBus == product)
            {
                // The three Intelis products get 300 and 2400 whatever norm is passed.
                return this.baudrateListIntelis;
            }
            else
            {
                // Every other product ignores the norm and goes through the Unknown case, which
                // yields the full list of 300, 600, 1200 and 2400.
                return this.BaudrateListMBusV2(FrameManager.Norm.Unknown);
            }
        }
        /// <summary>
        /// To Retrieve Baudrate List rule to MBusV2
        /// </summary>
        /// <param name="norm">Norm</param>
        /// <returns>Baudrate List</returns>
        public Dictionary<int, string> BaudrateListMBusV2(FrameManager.Norm norm)
        {
            // Any norm not named here, including MBus and Unknown, takes the default branch.
            switch (norm)
            {
                case FrameManager.Norm.Oms:
                    return this.baudrateListOms;

                case FrameManager.Norm.Dsmr2: 
                case FrameManager.Norm.Dsmr4:
                    return this.baudrateListDsmr;

                default: 
                    return this.baudrateListMBus;
            }
        }

        public string Description(object value)
        {
            // The value is the rate itself, not an index: 2400 finds its text, while 9600 yields
            // an empty string. The lookup always uses the full MBus list regardless of product,
            // and that list holds every rate of the other three.
            int idx = Convert.ToInt32(value);

            if (!this.baudrateListMBus.TryGetValue(idx, out string str))
            {
                return string.Empty;
            }

            return str;
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BaudrateConverterImp"/> class.
        /// </summary>
        internal BaudrateConverterImp()
        {
            // Keys are the numeric rates that Description looks up, and the other three lists are
            // subsets of this one.
            this.baudrateListMBus = new Dictionary<int, string>();
            this.baudrateListMBus[300] = EnumDescriptor.Description(ConfigBaudrate.Rate300);
            this.baudrateListMBus[600] = EnumDescriptor.Description(ConfigBaudrate.Rate600);
            this.baudrateListMBus[1200] = EnumDescriptor.Description(ConfigBaudrate.Rate1200);
            this.baudrateListMBus[2400] = EnumDescriptor.Description(ConfigBaudrate.Rate2400);

            this.baudrateListOms = new Dictionary<int, string>();
            this.baudrateListOms[300] = EnumDescriptor.Description(ConfigBaudrate.Rate300);
            this.baudrateListOms[2400] = EnumDescriptor.Description(ConfigBaudrate.Rate2400);

            // This list has the same content as the Oms list but is a separate dictionary, so a
            // change to one does not reach the other.
            this.baudrateListIntelis = new Dictionary<int, string>();
            this.baudrateListIntelis[300] = EnumDescriptor.Description(ConfigBaudrate.Rate300);
            this.baudrateListIntelis[2400] = EnumDescriptor.Description(ConfigBaudrate.Rate2400);

            this.baudrateListDsmr = new Dictionary<int, string>();
            // The Dsmr list offers only 2400.
            this.baudrateListDsmr[2400] = EnumDescriptor.Description(ConfigBaudrate.Rate2400);
        }
        #endregion Constructors
    }
}
