using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Communication;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Correction;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.MeterConstant;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Result;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Fabric
{
    /// <summary>
    /// Builds what a recalibration works with.
    /// </summary>
    internal interface IWaterMeterRecalibrationFabric
    {
        IFrameManager GetFrameManager();

        IUltrasonicWaterMeterCollection GetMeterRecalibrationDataCollection();

        IUltrasonicCorrectionCalculator GetRecalibrationComputer();

        /// <summary>
        /// The communication for the meter's product; ArgumentOutOfRangeException when it is not an
        /// ultrasonic Intelis.
        /// </summary>
        IUltrasonicRecalibrationCommunication GetProductCommunication(ICyble miu);

        ILogRecalibrationResult GetLogRecalibrationResult();

        IDateTimeProvider GetDateTimeProvider();
    }
}
