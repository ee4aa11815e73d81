using System;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Communication;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Correction;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.MeterConstant;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Result;
using Galrivan.RWCybleTool.Desktop.Model.Parameter;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.Manager.Utils.Security;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Fabric
{
    /// <summary>
    /// Each Get method except GetFrameManager builds a new instance on every call. All
    /// communication objects share the one frame manager given to the constructor.
    /// </summary>
    internal class WaterMeterRecalibrationFabric : IWaterMeterRecalibrationFabric
    {
        /// <summary>
        /// The frame manager.
        /// </summary>
        private readonly IFrameManager frameManager;

        /// <summary>
        /// The folder where results will be saved.
        /// </summary>
        private readonly string resultFolder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="frameManager">The frame manager.</param>
        /// <param name="resultFolder">The folder where results will be saved.</param>
        public WaterMeterRecalibrationFabric(IFrameManager frameManager, string resultFolder)
        {
            this.frameManager = frameManager;
            this.resultFolder = resultFolder;
        }

        /// <summary>
        /// Get the frame manager.
        /// </summary>
        /// <returns>The frame manager.</returns>
        public IFrameManager GetFrameManager()
        {
            return frameManager;
        }

        /// <summary>
        /// Get the collection of recalibration data.
        /// </summary>
        /// <returns>The collection of recalibration data.</returns>
        public IUltrasonicWaterMeterCollection GetMeterRecalibrationDataCollection()
        {
            return new UltrasonicWaterMeterCollection();
        }

        /// <summary>
        /// Get the correction calculator.
        /// </summary>
        /// <returns>The recalibration computer.</returns>
        public IUltrasonicCorrectionCalculator GetRecalibrationComputer()
        {
            return new UltrasonicCorrectionCalculator();
        }

        /// <summary>
        /// Get the US Intelis communication object depending on protocol.
        /// </summary>
        /// <param name="miu">The Cyble corresponding to the US Intelis water meter.</param>
        /// <returns>The US Intelis communication object depending on protocol.</returns>
        public IUltrasonicRecalibrationCommunication GetProductCommunication(ICyble miu)
        {
            // Only the three ultrasonic product types are supported. Any other product type throws
            // ArgumentOutOfRangeException before any frame is sent.
            switch (miu.ProductType)
            {
                case ProductType.IntelisMBus:
                    return GetIntelisMbusRecalibrationCommunication();
                // The wired and wireless M-Bus variants each get their own encrypted helper
                // instance, built on the shared frame manager.
                case ProductType.InteliswMBus:
                    return GetInteliswMbusRecalibrationCommunication();
                case ProductType.IntelisRf:
                    return GetIntelisRfRecalibrationCommunication();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Get the US Intelis rf recalibration communication object.
        /// </summary>
        /// <returns>The US Intelis rf recalibration communication object.</returns>
        private X61RfRecalibrationCommunication GetIntelisRfRecalibrationCommunication()
        {
            return new X61RfRecalibrationCommunication(frameManager);
        }

        /// <summary>
        /// Get the US Intelis mbus recalibration communication object.
        /// </summary>
        /// <returns>The US Intelis mbus recalibration communication object.</returns>
        private X61MbusRecalibrationCommunication GetIntelisMbusRecalibrationCommunication()
        {
            ICommunicationMbusEncryptedHelper communicationMbusEncryptedHelper = GetIntelisMbusEncryptedHelper();

            return new X61MbusRecalibrationCommunication(frameManager, communicationMbusEncryptedHelper);
        }

        /// <summary>
        /// Get the US Intelis wmbus recalibration communication object.
        /// </summary>
        /// <returns>The US Intelis wmbus recalibration communication object.</returns>
        private X61wMbusRecalibrationCommunication GetInteliswMbusRecalibrationCommunication()
        {
            ICommunicationMbusEncryptedHelper communicationMbusEncryptedHelper = GetIntelisMbusEncryptedHelper();

            return new X61wMbusRecalibrationCommunication(frameManager, communicationMbusEncryptedHelper);
        }

        private ICommunicationMbusEncryptedHelper GetIntelisMbusEncryptedHelper()
        {
            return new CommunicationMbusEncryptedHelper(frameManager);
        }

        /// <summary>
        /// Every logger writes to the result folder given at construction.
        /// </summary>
        public ILogRecalibrationResult GetLogRecalibrationResult()
        {
            return new LogRecalibrationResultToFile(resultFolder);
        }

        public IDateTimeProvider GetDateTimeProvider()
        {
            return new DateTimeProvider();
        }
    }
}
