/*
 * Names the parameters the tool can address and declares the frame manager contract.
 * ParamReference numbers its members from zero in declared order, so inserting a member shifts
 * every stored value after it. IFrameMng sends commands and frames, notifies listeners of received
 * and wrong frames, parses raw frames into IFrame objects, keeps per-miu frames, Fdr and state,
 * controls the service, and reads parameter blocks, MBus blocks and the index datalog.
 */
using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.LoggerHelper;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Frames;


namespace Galrivan.RWCybleTool.Utils.Frames
{
    public enum ParamReference
    {
        Pulse,
        CustomerLocation,
        /// <summary>
        /// BatteryLifeTime and the later BatteryLifetime differ only in letter case but are
        /// distinct members with different values.
        /// </summary>
        BatteryLifeTime,
        Volume,
        Uncorrected,
        PulseValuex10,
        Date,
        PrimaryAdd,
        SecondaryAdd,
        Baudrate,
        RfAddress,
        Medium,
        Install,
        UseV2Frame,
        ManufacturerBitField,
        VolumeFdiv,
        PulseValue,
        MeterStoppedDelay,
        CustomerBilling,
        CurrentLeakage,
        LeakageThreshold,
        MonthlyLeakage,
        YearlyLeakage,
        PeakThreshold,
        PeakPeriod,
        FlowPeriod,
        MinFlowPeriod,
        TemperatureAboveThreshold,
        TemperatureBelowThreshold,
        VolumeAboveThreshold,
        VolumeBelowThreshold,
        AirInPipe,
        BrokenPipe,
        TimeOfUse,
        FlowRepartition,
        ResetData,
        Encrypted,
        EncryptionMode,
        MeterId,
        ExtendedMeterId,
        DisplayConfig,
        IndexLogPeriod,
        IndexLogData,
        /// <summary>
        /// CustomFrame0 to CustomFrame15 are sixteen consecutive values, so CustomFrame0 plus n
        /// gives CustomFrame n for n from 0 to 15.
        /// </summary>
        CustomFrame0,
        CustomFrame1,
        CustomFrame2,
        CustomFrame3,
        CustomFrame4,
        CustomFrame5,
        CustomFrame6,
        CustomFrame7,
        CustomFrame8,
        CustomFrame9,
        CustomFrame10,
        CustomFrame11,
        CustomFrame12,
        CustomFrame13,
        CustomFrame14,
        CustomFrame15,
        FlowQp,
        FlowQc,
        MeterInfoManuf,
        FlowK,
        FlowCLQ,
        ProductionDate,
        OperatingDays,
        BatteryLifetime,
        ResetAlarm,
        ResetHistorical,
        CurrentMonthlyLeakage,
        CurrentYearlyLeakage,
        TimeOfUse1,
        TimeOfUse2,
        BatteryReplaced,
        VolumeNumberDigits,
        TriggerResult,
        RadioConfiguration,
        ProductInformations,
        MbusVolume,
        MbusDateTime,
        MbusMeterId,
        MbusBatteryLifeTime,
        MbusAlarms,
        MbusBackflow,
        MbusLeakage,
        MbusFdr13,
        MbusPeakHighest,
        MbusVolumeAbove,
        MbusVolumeBelow,
        MbusTouIndexes,
        MbusCustomIndex,
        MbusFlowRate,
        MbusMaxFlowTable,
        MbusMinFlowTable,
        MbusTemperature,
        MbusEchodis,
        MbusVolumeBCD8,
        MbusFlowRateBCD,
        MbusFdrHourly_1,
        MbusFdrHourly_2,
        MbusAIPValues,
        MbusTempAbove,
        MbusTempBelow,
        MbusFlowRepartition,
        MbusMeterInfo,
        CustomerId,
        LeakThreshold1,
        LeakThreshold2,
        IndexPeriodicity,
        IdentificationFrequency,
        Timeout,
        CustomerIdAsNamur,
        ForTest,
        ID_DEVICE,
        ID_TYPE,
        ID_VERSION,
        ID_MANUFACTURER,
        ID_CAPACITY,
        ID_MODE,
        ID_RECEIVER,
        /// <summary>
        /// Unknown is the last distinct value; every member after it is an alias.
        /// </summary>
        Unknown,

        /// <summary>
        /// Each alias takes an earlier member's value, so BillingPeriod and CustomerBilling compare
        /// equal, and ToString on a shared value may return either name.
        /// </summary>
        PARAM_VOLUME = Volume,
        PARAM_PULSE = Pulse,
        PARAM_UNCORRECTED = Uncorrected,
        PARAM_PULSEX10 = PulseValuex10,
        LeakageMonth = MonthlyLeakage,
        LeakageYear = YearlyLeakage,
        BillingPeriod = CustomerBilling,
        RCM1PeakFlowThreshold = PeakThreshold,
        RCM1TmeOfUse = TimeOfUse1,
        RCM2TimeOfUse = TimeOfUse2,
        METEO_INFO_KEY_ACTIVATION_ENCRYPTION_V16 = Encrypted
    }

    public interface IFrameMng
    {
        bool SendCommand(ICyble miu, ICommandToSend cmd);
        void BatteryReplacement(ICyble miu, bool resetUsine);

        /// <summary>
        /// Listeners for received data and for wrong frames are registered separately, each with
        /// its own add and remove pair.
        /// </summary>
        void AddListener(FrameManager.DatasReceived listener);

        void RemoveListener(FrameManager.DatasReceived listener);

        void Send(IFrame frame, object parameters = null);

        void WrongFrameAddListener(FrameManager.WrongFrameReceived listern);

        void WrongFrameRemoveListener(FrameManager.WrongFrameReceived listern);
        void WrongFrameSend(string id,int manufac,byte version, byte device);       
        
        /// <summary>
        /// Parse takes the miu id, an IHeader, the control bytes, the frame bytes and an rssi value
        /// matching IFrame.Rssi, and returns an IFrame.
        /// </summary>
        IFrame Parse(string id, IHeader header, byte[] control, byte[] frame, int rssi);

        IList<FrameBase.FrameDescription> GetListDescriptions();

        /// <summary>
        /// CurrentMiu is readable and writable, so the selected miu is state held by the manager.
        /// </summary>
        String CurrentMiu { get; set; }

        IFdr CybleFdr(string miu);

        void CybleReset(string miu);

        IFrame CybleFrame(string miu, FrameManager.Frame type);

        /// <summary>
        /// CybleHeader returns a Header from raw bytes, unlike the other Cyble members, which take
        /// a miu string.
        /// </summary>
        Header CybleHeader(byte[] data);

        void ConnectionReset();
        void StopService();
        void StartService();
        bool IsServiceStarted();

        /// <summary>
        /// The string overload of Operation has no parameter argument; the ICyble overload takes
        /// one as object.
        /// </summary>
        void Operation(string miu, FrameManager.Cmd operation);

        void Operation(ICyble miu, FrameManager.Cmd operation, object p);

        bool IsOperating(string miu);

        /// <summary>
        /// sendFrame defaults to false; ReadParameterBlockFrame takes the same product and block
        /// list without that flag, and ReadMBusBlockSynchro returns IData rather than
        /// IDataParameter.
        /// </summary>
        IEnumerable<IDataParameter> ReadParameterBlockSynchro(ICyble miu, List<byte> blocksFrame,
            bool sendFrame = false);

        IEnumerable<IDataParameter> ReadParameterBlockFrame(ICyble miu, List<byte> blocksFrame);
        IEnumerable<IData> ReadMBusBlockSynchro(ICyble miu, List<byte> blocksFrame, bool sendFrame = false);

        /// <summary>
        /// Reads the index datalog of the product.
        /// </summary>
        /// <param name="miu">The Miu responding</param>
        /// <param name="size">Size of data to retrieve</param>
        byte[] ReadIndexDatalog(ICyble miu, int size);
    }
}
