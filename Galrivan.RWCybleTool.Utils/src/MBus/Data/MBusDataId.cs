/*
 * Unsigned 32-bit identifiers for data items; most take implicit sequential values, while explicit
 * assignments open gaps and add a separate range from 1000 to 1003.
 */
namespace Galrivan.RWCybleTool.Utils.MBus.Data
{
    public enum MBusDataId : uint
    {
        /// <summary>
        /// Implicit numbering starts here at 0 and runs unbroken to CurrentLeakageValue at 57;
        /// inserting or reordering a member shifts every later implicit value.
        /// </summary>
        PrimaryAddress,
        SecondaryAddress,
        Norm,
        Encrypted,
        Encryptable,
        Manufacturer,
        Medium,
        MediumDescription,
        ComputeProductCrcTotal,
        ComputeProductCrcPartial,
        ProductGeneration,
        Baudrate,
        ProductType,
        Metrology,
        Application,
        Build,
        Mapping,
        Operating,
        State,
        UnlockingCrc,
        SerialNumber,
        NormInfo,
        MBusDefaultFrame14,
        ManufacturerNumber,
        CustomerId,
        TimeStamp,
        VolumeIndex,
        Backflow,
        MonthlyVolume,
        CorrectedVolume,
        FdrDate,
        FdrVolumeIndex,
        FdrWeeklyHistLeakageFlags,
        FdrLeakageThreshold1,
        FdrLeakageThreshold2,
        FdrDaysInLeakageLevel1,
        FdrDaysInLeakageLevel2,
        FdrWeeklyHistBackflowFlags,
        FdrDaysInTempBackflow,
        FdrDaysInPermBackflow,
        FdrPeakflow,
        EquipmentId,
        MeterConfig,
        HourlyVolume,
        HourlyDate,
        Alarms,
        PreviousDayPeakflow,
        PreviousDayPeakflowDateTime,
        Peakflow,
        PeakflowDateTime,
        LeakageThreshold1,
        LeakageThreshold2,
        BatteryLifeTime,
        FrameCounter,
        StatusClear,
        HourlyVolStorageDate,
        CurrentLeakageDate,
        CurrentLeakageValue,
        /// <summary>
        /// This member and the next sit at 1000 and 1001 in the middle of the list, so
        /// LastLeakageDate must restate 58; without it numbering would continue at 1002 and
        /// duplicate Fdr13StorageSize.
        /// </summary>
        CurrentLeakageStorageSize = 1000,
        CurrentLeakageStorageInterval = 1001,
        LastLeakageDate = 58,
        LastLeakageValue,
        LeakageThreshold = 72,
        LastFdrDate,
        Fdr13StorageSize = 1002,
        Fdr13StorageInterval = 1003,
        /// <summary>
        /// Restated as 74 because the 1002 and 1003 entries above would otherwise carry numbering
        /// on to 1004; LastFdrDate is 73, so the sequence stays contiguous.
        /// </summary>
        LastFdrValue = 74,
        HighestPeakDate = 87,
        HighestPeakValue,
        VolumeAboveDate,
        VolumeAboveThresholdIndex,
        VolumeAboveThreshold,
        VolumeBelowDate,
        VolumeBelowThresholdIndex,
        VolumeBelowThreshold,
        StartDateTimeOfUse1,
        EndDateTimeOfUse1,
        TimeOfUse1,
        StartDateTimeOfUse2,
        EndDateTimeOfUse2,
        TimeOfUse2,
        CustomBillingDate,
        CustomBilling,
        CurrentFlow,
        MaxFlowDate,
        /// <summary>
        /// MaxFlowDate is implicitly 104, which leaves 105 to 108 unassigned; MinFlowDate,
        /// MinFlowValue and CurrentTemperature repeat that step of five.
        /// </summary>
        MaxFlowValue = 109,
        MinFlowDate = 114,
        MinFlowValue = 119,
        CurrentTemperature = 124,
        AirInPipe,
        TempAbove = 143,
        TempBelow = 167,
        FlowRepart = 191,
        MeterInfo = 222,
        LaboIdentification = 250,
        RecalibrationDate,
        SoftwareVersion,
        ConfigurationTool,
        ProfileDn = 260,
        ProfileQ3,
        ProfileRatio,
        ManufacturerBitField = 270,
        FdrHourlyBloc1,
        FdrHourlyBloc2,
        VolumeFdiv,
        PulseValue,
        Uninstall = 400,
        CustomerIdAsNamur = 410,
        FlowRate = 450,
        OperatingTime,
        PeakFlowDate,
        PeakFlowValue,
        VolumeIndexBcd,
        FlowRateBcd,
        /// <summary>
        /// Equals the implicit successor of FlowRateBcd, 455 + 1, and stays 456 even if members are
        /// inserted above it.
        /// </summary>
        Unknown = 456
    }
}
