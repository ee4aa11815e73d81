namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System.Collections.Generic;
    using Galrivan.RWCybleTool.Utils.Frames;

    /// <summary>
    /// Class MBusDefaultFrameVersionConverter
    /// </summary>
    public static class MBusDefaultFrameVersionConverter
    {
        /// <summary>
        /// Variable for conversion
        /// </summary>
        private static MBusDefaultFrameVersionConverterImp mBusVersionConverter;

        /// <summary>
        /// Converter for mbus default frame version
        /// </summary>
        /// <returns>IMBusDefaultFrameVersionConverter interface</returns>
        public static IMBusDefaultFrameVersionConverter Converter()
        {
            // Returns a new instance on each call.
            mBusVersionConverter = new MBusDefaultFrameVersionConverterImp();
            return mBusVersionConverter;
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
    using Galrivan.RWCybleTool.Utils.Resources;

    /// <summary>
    /// Class MBusDefaultFrameVersionConverterImp
    /// </summary>
    public class MBusDefaultFrameVersionConverterImp : IMBusDefaultFrameVersionConverter
    {
        #region Member Variables
        /// <summary>
        /// mBus Version list
        /// </summary>
        private readonly Dictionary<int, string> mBusVersionList;
        #endregion Member Variables

        #region IMBusDefaultFrameVersionConverter methods

        /// <summary>
        /// To Retrieve mBus List
        /// </summary>
        /// <returns>MBus Version List</returns>
        public Dictionary<int, string> MBusVersionList()
        {
            // Returns the internal dictionary itself, not a copy.
            return this.mBusVersionList;
        }

        /// <summary>
        /// Convert MBus default frame version (byte value 0-1)
        /// </summary>
        /// <param name="value">value byte type</param>
        /// <returns>version as string</returns>
        public string Description(object value)
        {
            int idx = Convert.ToInt32(value);

            string str;
            // 0 maps to the M-Bus V1.4 text and 1 to the V2 text; any other value gives an empty
            // string.
            if (!this.mBusVersionList.TryGetValue(idx, out str))
            {
                return string.Empty;
            }

            return str;
        }
        #endregion IMBusDefaultFrameVersionConverter methods

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MBusDefaultFrameVersionConverterImp"/> class.
        /// </summary>
        internal MBusDefaultFrameVersionConverterImp()
        {
            this.mBusVersionList = new Dictionary<int, string>();
            this.mBusVersionList[0] = ResxStrings.ProductTypeMBusV1_4;
            this.mBusVersionList[1] = ResxStrings.ProductTypeMBusV2;
        }
        #endregion Constructors

    }// End of MBusDefaultFrameVersionConverterImp
}// End of namespace Converters
