using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common;
using Galrivan.RWCybleTool.Manager.Utils.Security;
using Galrivan.RWCybleTool.MBusWiredManager.Frames.MBusCyble.Parameters;
using Galrivan.RWCybleTool.Desktop.Model.Parameter;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Cyble;
using System;
using Galrivan.RWCybleTool.Utils;
using System.Globalization;
using Reference = Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler.InteliswMBusConfigParser.Reference;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Communication
{
    internal class X61wMbusRecalibrationCommunication : X61RecalibrationCommunicationCommon
    {
        /// <summary>
        /// The blocks in the manufacturing area that we need for reading US meter information.
        /// </summary>
        private static readonly List<byte> MeterInfoManufBlocks = new List<byte> { 0x7B }; // US_TYPES_N_RATIO

        /// <summary>
        /// The block that contains the US temperature
        /// </summary>
        private static readonly List<byte> UsTemperatureBlocks = new List<byte> { (byte)Reference.US_WATER_TEMP };

        /// <summary>
        /// The blocks in the configuration area that we need for US recalibration.
        /// </summary>
        private static readonly List<byte> RecalibrationBlocks = new List<byte> { (byte)Reference.US_K_FLOW_SENSITIVITY, (byte)Reference.US_CLQ_FLOW_SENSITIVITY };

        /// <summary>
        /// The data parameter telling whether the mbus encryption is enabled.
        /// </summary>
        private const int MbusCryptoEnabledParameter = 3;

        /// <summary>
        /// For convenience.
        /// </summary>
        private readonly ICommunicationMbusEncryptedHelper mbusEncryptedHelper;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="frameManager">The object for making frames for communication.</param>
        /// <param name="mbusEncryptedHelper">For convenience.</param>
        public X61wMbusRecalibrationCommunication(IFrameManager frameManager, ICommunicationMbusEncryptedHelper mbusEncryptedHelper)
            : base(frameManager)
        {
            this.mbusEncryptedHelper = mbusEncryptedHelper;
        }

        /// <inheritdoc />
        public override WaterMeterInformation ReadMeterInformation(ICyble miu)
        {
            FrameManager.Information(miu.Id);
            // The encryption check runs before the block read, so a meter that is encrypted
            // without a stored key fails with MissingKeyForEncryptedMbusException instead of
            // during the read.
            CheckMbusEncryption(miu);
            var usMeterInformationRawData = Utils.Utils.Converter(Galrivan.RWCybleTool.Desktop.Model.FrameManager.GetInstance().ReadBlocksFrame(miu, MeterInfoManufBlocks).ElementAt(0).Value);

            // The block layout is: Q3 as little-endian in bytes 0 and 1, then DN in byte 2, then
            // the ratio in byte 3. For example, bytes 19 00 0F 10 give a Q3 of 25, a DN of 15 and
            // a ratio of 16.
            ushort q3 = (ushort)((usMeterInformationRawData[1] << 8) + (usMeterInformationRawData[0]));
            byte dn = usMeterInformationRawData[2];
            byte ratio = usMeterInformationRawData[3];
            var waterMeterInformation = new WaterMeterInformation(dn, q3, ratio);
            return waterMeterInformation;
        }

        /// <summary>
        /// Check if the meter information is encrypted. If it is the case then there have to be an encryption key present in the key store.
        ///
        /// </summary>
        /// <param name="miu">The Cyble wmbus meter.</param>
        /// <exception cref="MissingKeyForEncryptedMbusException">When the wmbus meter is encrypted and there is no encryption key.</exception>
        private void CheckMbusEncryption(ICyble miu)
        {
            var cryptoEnabled = miu.GetDataValue(MbusCryptoEnabledParameter);
            // A missing parameter counts as not encrypted. Any value whose text is not "True" or
            // "False" makes bool.Parse throw.
            bool isCryptEnabled = bool.Parse(cryptoEnabled == null ? bool.FalseString : cryptoEnabled.ToString());

            bool isKeyExist = CryptographyFactory.KeyExist(miu);

            if (isCryptEnabled && !isKeyExist)
            {
                throw new MissingKeyForEncryptedMbusException();
            }
        }

        /// <inheritdoc />
        public override void EnterModeTest(ICyble miu, int durationInHours)
        {
            EnterOrExitTestMode(miu, true, durationInHours);
        }

        /// <inheritdoc />
        public override void ExitModeTest(ICyble miu)
        {
            // Exiting test mode passes a duration of zero, and the same routine is used for both
            // entering and exiting.
            EnterOrExitTestMode(miu, false, 0);
        }

        /// <inheritdoc />
        public override float ReadWaterTemperature(ICyble miu)
        {
            var usWaterTemp = DataParameterHelper.ReadDataParameter(miu.Id, UsTemperatureBlocks, FrameManager);

            // The temperature is read as a single-precision float from byte offset 4 of the
            // converted block value.
            return BitConverter.ToSingle(Utils.Utils.Converter(DataParameterHelper.GetValue(usWaterTemp, Reference.US_WATER_TEMP.ToString())), 4);
        }

        /// <inheritdoc />
        public override UltrasonicCalibrationParameters ReadCalibrationParameters(ICyble miu)
        {
            IList<IDataParameter> dataParameters = DataParameterHelper.ReadDataParameter(miu.Id, RecalibrationBlocks, FrameManager);
            // The values are parsed with the current culture, and WriteCalibrationParameters
            // formats them with the current culture too, so reads and writes on the same machine
            // use the same decimal separator.
            float k = float.Parse(DataParameterHelper.GetValue(dataParameters, Reference.US_K_FLOW_SENSITIVITY));
            float clq = float.Parse(DataParameterHelper.GetValue(dataParameters, Reference.US_CLQ_FLOW_SENSITIVITY));

            return new UltrasonicCalibrationParameters(k, clq);
        }

        /// <inheritdoc />
        protected override void WriteCalibrationParameters(ICyble miu, UltrasonicCalibrationParameters calibrationParameters)
        {
            // The parameter set is fetched fresh and only the two recalibration entries are
            // changed before the whole set is written back for the same blocks.
            IList<IDataParameter> dataParameters = DataParameterHelper.GetDataParameters(miu.Id, RecalibrationBlocks, FrameManager);

            DataParameterHelper.SetValue(dataParameters, Reference.US_K_FLOW_SENSITIVITY, calibrationParameters.K.ToString(CultureInfo.CurrentCulture));
            DataParameterHelper.SetValue(dataParameters, Reference.US_CLQ_FLOW_SENSITIVITY, calibrationParameters.Clq.ToString(CultureInfo.CurrentCulture));

            FrameManager.WriteConfig(miu, new WriteConfigParameters(dataParameters.ToList(), RecalibrationBlocks));
        }

        /// <inheritdoc />
        protected override void WriteLaboInfos(ICyble miu)
        {
            FrameManager.WriteLaboInformation(miu);
        }

        /// <inheritdoc />
        protected override void UnlockPartial(ICyble miu)
        {
            FrameManager.Unlock(miu, false);
        }

        /// <inheritdoc />
        protected override void LockProduct(ICyble miu)
        {
            FrameManager.Lock(miu);
        }
    }
}
