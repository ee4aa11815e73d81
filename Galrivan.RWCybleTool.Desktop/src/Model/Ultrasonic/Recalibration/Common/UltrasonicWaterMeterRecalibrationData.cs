namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common
{
    /// <summary>
    /// This is a known meter profile. It adds to the raw meter identity the sensitivity of Clq, and
    /// derives from it the flows at which the test is run.
    /// </summary>
    public class UltrasonicWaterMeterRecalibrationData : WaterMeterInformation
    {
        public UltrasonicWaterMeterRecalibrationData()
        {
        }

        public UltrasonicWaterMeterRecalibrationData(byte dn, ushort q3, byte ratio, float clqSensitivity) : base(dn, q3, ratio)
        {
            ClqSensitivity = clqSensitivity;
        }

        /// <summary>
        /// The Q3 flow at which the recalibration will be done in L/h.
        /// </summary>
        public uint RecalibrationFlowQ3
        {
            get
            {
                // Q3 is stored in tenths of m3/h, and one tenth of m3/h is 100 L/h. For example,
                // 25 gives 2500 L/h.
                return Q3 * 100u;
            }
        }

        /// <summary>
        /// The Q2 flow at which the recalibration will be done in tenths of L/h.
        /// </summary>
        public ushort RecalibrationFlowQ2
        {
            get
            {
                // Q2 is taken as 1.6 times Q3 divided by the ratio, in tenths of L/h, using
                // integer division. For example, 25 × 160 / 16 = 250, which is 25.0 L/h, and 40 ×
                // 160 / 63 = 101 after truncation.
                return (ushort)(Q3 * 160 / Ratio);
            }
        }

        /// <summary>
        /// The US clq sensitivity 
        /// </summary>
        public float ClqSensitivity { get; set; }
    }
}
