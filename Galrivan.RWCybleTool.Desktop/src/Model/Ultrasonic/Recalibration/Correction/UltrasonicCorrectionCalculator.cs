using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Correction
{
    /// <summary>
    /// Compute the new calibration parameters of an ultrasonic meter from its measure errors.
    /// </summary>
    internal class UltrasonicCorrectionCalculator : IUltrasonicCorrectionCalculator
    {
        /// <summary>
        /// Compute the new calibration parameters.
        /// </summary>
        /// <param name="inputParameters">The actual calibration parameters.</param>
        /// <param name="meterData">The recalibration data of the meter.</param>
        /// <param name="errorAtQ3InPourcent">The measure error at Q3 in percent.</param>
        /// <param name="errorAtQ2InPourcent">The measure error at Q2 in percent.</param>
        /// <returns>The new calibration parameters.</returns>
        public UltrasonicCalibrationParameters ComputeNewParameters(UltrasonicCalibrationParameters inputParameters, UltrasonicWaterMeterRecalibrationData meterData, float errorAtQ3InPourcent, float errorAtQ2InPourcent)
        {
            // The error at Q3 is in percent and scales K. For example, with K = 1.0 and an error
            // of +2, the new K is 1 / 1.02, about 0.980.
            float newK = inputParameters.K / (1f + errorAtQ3InPourcent / 100f);
            // The correction to Clq depends on the difference between the two errors divided by
            // the sensitivity of the profile. For example, with errors of 3 at Q2 and 1 at Q3 and
            // a sensitivity of 0.030, Clq is lowered by about 66.7.
            float newClq = inputParameters.Clq - (errorAtQ2InPourcent - errorAtQ3InPourcent) / meterData.ClqSensitivity;

            return new UltrasonicCalibrationParameters(newK, newClq);
        }
    }
}
