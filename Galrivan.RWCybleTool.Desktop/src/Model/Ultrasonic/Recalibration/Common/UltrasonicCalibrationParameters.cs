namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common
{
    /// <summary>
    /// These are the two coefficients read from the meter, corrected, and written back. The
    /// parameterless constructor is needed for XML serialization of RecalibrationResult.
    /// </summary>
    public class UltrasonicCalibrationParameters
    {
        public UltrasonicCalibrationParameters()
        {

        }

        public UltrasonicCalibrationParameters(float k, float clq)
        {
            K = k;
            Clq = clq;
        }

        /// <summary>
        /// The coefficient of K for the meter.
        /// </summary>
        public float K { get; set; }

        /// <summary>
        /// The coefficient of Clq for the meter.
        /// </summary>
        public float Clq { get; set; }
    }
}
