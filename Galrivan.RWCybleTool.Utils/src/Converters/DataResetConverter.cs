namespace Galrivan.RWCybleTool.Utils.Converters
{
    using Galrivan.RWCybleTool.Utils.Cyble;

    /// <summary>
    /// Class DataResetConverter
    /// </summary>
    public static class DataResetConverter
    {
        /// <summary>
        /// Variable for conversion
        /// </summary>
        private static DataResetConverterImp converter;

        /// <summary>
        /// Converter for Resets
        /// </summary>
        /// <param name="module">Module Type</param>
        /// <param name="list">String List with Info names</param>
        /// <returns>IDataResetConverter interface</returns>
        public static IDataResetConverter Converter(EnumModuleCom module, string[] list)
        {
            // A new instance on each call; module is not used.
            converter = new DataResetConverterImp(list);
            return converter;
        }
    }
}

namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using System.Globalization;
    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Resources;

    /// <summary>
    /// Implementation class of IDataResetConverter
    /// </summary>
    public class DataResetConverterImp : IDataResetConverter
    {
        #region Member Variables
        /// <summary>
        /// Info List
        /// </summary>
        private readonly string[] dataResetList;
        #endregion Member Variables

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>Resets info</returns>
        public string Description(object value)
        {
            // Each bit is a reset flag whose name is at the same index in the list, starting from
            // bit 0. Bits beyond the list length are ignored.
            int rawValues = Convert.ToInt32(value);

            uint flag = 1;
            int nbresets = 0;
            string des = string.Empty;
            foreach (string entry in this.dataResetList)
            {
                if ((rawValues & flag) != 0)
                {
                    nbresets++;
                    // des takes the name of the entry whose bit made the count reach 1. This only
                    // matters when exactly one flag is set.
                    if (nbresets == 1)
                    {
                        des = entry;
                    }
                }

                flag = flag << 1;
            }

            // Two or more flags give a count such as "3 <Resets>" instead of a name; no flags
            // gives an empty string.
            if (nbresets > 1)
            {
                des = string.Format(CultureInfo.CurrentCulture, "{0} {1}", nbresets, ResxStrings.Resets);
            }

            return des;
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataResetConverterImp"/> class.
        /// </summary>
        /// <param name="list">List of resets</param>
        internal DataResetConverterImp(string[] list)
        {
            this.dataResetList = list;
        }
        #endregion Constructors
    }// End of class DataResetConverterImp
}// End of namespace Converters
