using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;
using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Communication
{
    /// <summary>
    /// What a recalibration reads from and writes to an ultrasonic meter.
    /// </summary>
    internal interface IUltrasonicRecalibrationCommunication
    {
        WaterMeterInformation ReadMeterInformation(ICyble miu);

        void EnterModeTest(ICyble miu, int durationInHours);

        void ExitModeTest(ICyble miu);

        float ReadWaterTemperature(ICyble miu);

        UltrasonicCalibrationParameters ReadCalibrationParameters(ICyble miu);

        void WriteNewCalibration(ICyble miu, UltrasonicCalibrationParameters calibrationParameters);
    }

    /// <summary>
    /// The encryption of the M-Bus meter being recalibrated, whose key is in the key store.
    /// </summary>
    internal interface ICommunicationMbusEncryptedHelper
    {
    }

    internal class CommunicationMbusEncryptedHelper : ICommunicationMbusEncryptedHelper
    {
        private readonly IFrameManager frameManager;

        public CommunicationMbusEncryptedHelper(IFrameManager frameManager)
        {
            this.frameManager = frameManager;
        }
    }

    /// <summary>
    /// Ultrasonic Intelis on the wired M-Bus: the blocks and checks of the wireless M-Bus one.
    /// </summary>
    internal class X61MbusRecalibrationCommunication : X61wMbusRecalibrationCommunication
    {
        public X61MbusRecalibrationCommunication(IFrameManager frameManager, ICommunicationMbusEncryptedHelper mbusEncryptedHelper)
            : base(frameManager, mbusEncryptedHelper)
        {
        }
    }

    /// <summary>
    /// Ultrasonic Intelis with a radio module: the same blocks, without M-Bus encryption.
    /// </summary>
    internal class X61RfRecalibrationCommunication : X61wMbusRecalibrationCommunication
    {
        public X61RfRecalibrationCommunication(IFrameManager frameManager)
            : base(frameManager, null)
        {
        }
    }
}
