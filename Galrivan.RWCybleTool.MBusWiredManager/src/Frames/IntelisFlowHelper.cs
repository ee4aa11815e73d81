using System;
using System.Globalization;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames
{
    /// <summary>
    /// The units the meter's display shows volumes and flows in.
    /// </summary>
    public static class Display
    {
        public static EnumVolumeUnit VolumeUnit { get; set; } = EnumVolumeUnit.Meter3;

        /// <summary>
        /// The flow unit that goes with the volume unit: m3/h, or gallons and cubic feet per minute.
        /// </summary>
        public static string FlowUnit
        {
            get { return ((EnumFlowUnit)(int)VolumeUnit).Description(); }
        }
    }

    /// <summary>
    /// Flows are kept by the meter in litres per hour and shown in the display's flow unit.
    /// </summary>
    public static class IntelisFlowHelper
    {
        /// <summary>
        /// Litres in one unit of volume, and minutes in the period of the flow unit (m3 per hour, the
        /// others per minute).
        /// </summary>
        private static double Factor(EnumVolumeUnit unit)
        {
            switch (unit)
            {
                case EnumVolumeUnit.ImpGal:
                    return 4.54609 / 60;
                case EnumVolumeUnit.UsGal:
                    return 3.785411784 / 60;
                case EnumVolumeUnit.CuFt:
                    return 28.316846592 / 60;
            }
            return 1000;
        }

        public static double GetFlow(EnumVolumeUnit unit, int litres)
        {
            return litres / Factor(unit);
        }

        public static int GetFlowInLiter(EnumVolumeUnit unit, double value)
        {
            return (int)Math.Round(value * Factor(unit));
        }

        /// <summary>
        /// The flow of a value in litres per hour, as text; the text unchanged when it is no number.
        /// </summary>
        public static string GetFlowString(EnumVolumeUnit unit, string rawOldValue)
        {
            int litres;
            return int.TryParse(rawOldValue, out litres) ? GetFlow(unit, litres).ToString(CultureInfo.CurrentCulture) : rawOldValue;
        }
    }
}
