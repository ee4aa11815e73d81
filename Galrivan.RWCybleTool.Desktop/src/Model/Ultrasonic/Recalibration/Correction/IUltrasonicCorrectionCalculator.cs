using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Correction
{
    /// <summary>
    /// New calibration parameters from the errors measured at Q3 and Q2 (in percent).
    /// </summary>
    internal interface IUltrasonicCorrectionCalculator
    {
        UltrasonicCalibrationParameters ComputeNewParameters(UltrasonicCalibrationParameters inputParameters, UltrasonicWaterMeterRecalibrationData meterData, float errorAtQ3InPourcent, float errorAtQ2InPourcent);
    }
}
