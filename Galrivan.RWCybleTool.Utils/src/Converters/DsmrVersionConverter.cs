namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System.Collections.Generic;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Product;

    /// <summary>
    /// Class DsmrVersionConverter
    /// </summary>
    public static class DsmrVersionConverter
    {
        /// <summary>
        /// Variable for dsmr conversion
        /// </summary>
        private static DsmrVersionConverterImp dsmrVersionConverter;

        /// <summary>
        /// Converter for dsmr
        /// </summary>
        /// <returns>IDsmrConverter interface</returns>
        public static IDsmrConverter Converter()
        {
            // Returns a new instance on each call.
            dsmrVersionConverter = new DsmrVersionConverterImp();
            return dsmrVersionConverter;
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
    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Product;
    using Galrivan.RWCybleTool.Utils.Resources;

    /// <summary>
    /// Class DsmrVersionConverterImp
    /// </summary>
    public class DsmrVersionConverterImp : IDsmrConverter
    {
        #region Member Variables
        /// <summary>
        /// Dsmr Version list
        /// </summary>
        private readonly Dictionary<int, string> dsmrList;
        #endregion Member Variables

        #region IDsmrConverter methods

        /// <summary>
        /// To Retrieve dsmr List
        /// </summary>
        /// <returns>Dsmr Version List</returns>
        public Dictionary<int, string> DsmrList()
        {
            // Returns the internal dictionary itself, so a caller that edits it changes later
            // descriptions.
            return this.dsmrList;
        }

        /// <summary>
        /// Convert Dsmr Version (byte value 0 = DSMR2.2, 1 = DSMR4.2)
        /// </summary>
        /// <param name="value">value byte type</param>
        /// <returns>Dsmr Version as string</returns>
        public string Description(object value)
        {
            int idx = Convert.ToInt32(value);

            string str;
            // Index 0 maps to DSMR2, 1 to DSMR4; any other value gives an empty string.
            if (!this.dsmrList.TryGetValue(idx, out str))
            {
                return string.Empty;
            }

            return str;
        }
        #endregion IDsmrConverter methods

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DsmrVersionConverterImp"/> class.
        /// </summary>
        internal DsmrVersionConverterImp()
        {
            this.dsmrList = new Dictionary<int, string>();
            this.dsmrList[0] = ProductHelper.ToString(ProductType.MBusCybleV2, Frames.FrameManager.Norm.Dsmr2);
            this.dsmrList[1] = ProductHelper.ToString(ProductType.MBusCybleV2, Frames.FrameManager.Norm.Dsmr4);
        }
        #endregion Constructors

    }// End of class DsmrVersionConverterImp
}// End of namespace Galrivan.RWCybleTool.Utils.Converters
