using System;

// ReSharper disable once CheckNamespace
namespace Galrivan.RWCybleTool.Utils.Converters
{
    public static class MeterConfigConverter
    {
        /// <summary>
        ///   Return Converter for the meter configuration.
        /// </summary>
        /// <param name="module">the module</param>
        /// <returns>
        ///  Return Converter
        /// </returns>
        public static IConverter Converter(Cyble.EnumModuleCom module)
        {
            // The module argument is not used, and each call builds a new instance that replaces
            // the cached field.
            meterConfigConverter = new MeterConfigConverterImp();
            return meterConfigConverter;
        }

        private static MeterConfigConverterImp meterConfigConverter;

        public class MeterConfigConverterImp : IConverter
        {
            public string Description(object value)
            {
                int val = Convert.ToInt32(value);
                // Only bit 2 (mask 4) counts. For example, 5 gives true and 3 gives false.
                val = val & 4;
                return BoolToString.Convert(val != 0);
            }
        }
    }
}
