using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.MeterConstant
{
    /// <summary>
    /// The recalibration data of the known meter profiles.
    /// </summary>
    internal interface IUltrasonicWaterMeterCollection
    {
        UltrasonicWaterMeterRecalibrationData GetRecalibrationData(WaterMeterInformation waterMeterInformation);
    }
}
