namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common
{
    /// <summary>
    /// These are raw values as the meter encodes them. Q3 is in tenths of m3/h, so 25 means 2.5
    /// m3/h, and the ratio is divided by ten, so 16 means 160.
    /// </summary>
    public class WaterMeterInformation
    {
        public WaterMeterInformation()
        {
        }

        public WaterMeterInformation(byte dn, ushort q3, byte ratio)
        {
            Dn = dn;
            Q3 = q3;
            Ratio = ratio;
        }

        /// <summary>
        /// The water meter DN.
        /// </summary>
        public byte Dn { get; set; }

        /// <summary>
        /// The water meter Q3 flow value in tenths of m3/h.
        /// </summary>
        public ushort Q3 { get; set; }

        /// <summary>
        /// The water meter Q3/Q1 ratio divided by ten.
        /// </summary>
        public byte Ratio { get; set; }
    }
}
