using System;

namespace Galrivan.RWCybleTool.Utils.Converters
{
    public static class VolumeConverter
    {
        /// <summary>
        ///   Return Converter for the Volume.
        /// </summary>
        /// <param name="module">the module</param>
        /// <returns>
        ///  Return Converter
        /// </returns>
        public static IVolumeConverter Converter(Cyble.EnumModuleCom module)
        {
            // Wired M-Bus modules use offset 6 and all others use offset 7. WiredAlarmsConverter
            // relies on this split.
            PulseValueFormat pulseValueFormat;
            switch (module)
            {
                // M-Bus wired Cyble20, Cyble FH21 use a 10M3 format : pulse representes 10L instead a 1L
                case Cyble.EnumModuleCom.MBusWired:
                    pulseValueFormat = new PulseValueFormat10M3();
                    break;
                // other module (Cyble1, Cyble2, Cyble7) use 1M3 pulse format
                // when modified tune also WiredAlarmsConverter
                default:
                    pulseValueFormat = new PulseValueFormat1M3();
                    break;
            }

            volConverter = new VolumeConverterImp(pulseValueFormat);
            return volConverter;
        }

        private static VolumeConverterImp volConverter;
    }
}
