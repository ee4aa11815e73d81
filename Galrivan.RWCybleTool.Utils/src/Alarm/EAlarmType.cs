/*
 * Every alarm kind is numbered without gaps from 0 to 78, so any int in that range casts to a
 * named member. Names shared with EAlarmIconType carry different numbers here, so mapping between
 * the two enums must go by name, not by cast.
 */
namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum EAlarmType : int
    {
        /// <summary>
        /// Zero is AlarmDismount, so a default or unset EAlarmType value reads as this alarm, not
        /// as AlarmDefault, which is 3.
        /// </summary>
        AlarmDismount = 0,
        AlarmTamper = 1,
        AlarmBackflow = 2,
        AlarmDefault = 3,
        AlarmDetection = 4,
        /// <summary>
        /// AlarmBattery is 5 here but 0 in EAlarmIconType.
        /// </summary>
        AlarmBattery = 5,
        AlarmReversedMeter = 6,
        AlarmMagneticTamper = 7,
        AlarmRealTimeMagneticTamper = 8,
        AlarmSNCheck = 9,
        AlarmRFReadingCheck = 10,
        AlarmPeak = 11,
        AlarmLeakage = 12,
        AlarmMonthlyLeakage = 13,
        AlarmYearlyLeakage = 14,
        AlarmYearlyBackflow = 15,
        AlarmAboveThreshold = 16,
        AlarmPreviousAboveThreshold = 17,
        AlarmBelowThreshold = 18,
        AlarmYearlyWIBelow = 19,
        AlarmYearlyWIAbove = 20,
        AlarmYearlyWIPeak = 21,
        AlarmPreviousBelowThreshold = 22,
        AlarmPreviousYearlyWIBelow = 23,
        AlarmPreviousYearlyWIAbove = 24,
        AlarmBlockedMeter = 25,
        AlarmNotReachable = 26,
        AlarmCollectorUnreachable = 27,
        AlarmReconfiguration = 28,
        AlarmWakeUp = 29,
        AlarmOption = 30,
        AlarmADConverter = 31,
        AlarmAirInPipe = 32,
        AlarmCRC = 33,
        AlarmDataCorrupted = 34,
        AlarmDataNotAvailable = 35,
        AlarmDirtyTransducers = 36,
        AlarmErrorFrameCalculated = 37,
        AlarmFlowMeterTamper = 38,
        AlarmHighCheck = 39,
        AlarmIndexCheck = 40,
        AlarmInputTemp = 41,
        AlarmInvertedSensors = 42,
        AlarmLowCheck = 43,
        AlarmLowPower = 44,
        AlarmMBusCommError = 45,
        AlarmMemory = 46,
        AlarmMemorizedRemoval = 47,
        AlarmMeterCommError = 48,
        AlarmMicrocommunication = 49,
        AlarmNoFlowDuring24HwithDTsup15 = 50,
        AlarmNoFlowDuring2H = 51,
        AlarmOutputTemp = 52,
        AlarmOverflow = 53,
        AlarmUSAsic = 54,
        AlarmUSFlow = 55,
        AlarmVeryDirtyTransducers = 56,
        AlarmDateTimeReconfiguration = 57,
        AlarmRealTimeRemoval = 58,
        AlarmVeryLowSignalAmplitude = 59,
        AlarmEndLifeTime = 60,
        AlarmDailyBackflow = 61,
        AlarmDailyPeak = 62,
        AlarmDailyLeakage = 63,
        AlarmChecksum = 64,
        AlarmHardware = 65,
        AlarmPermanent = 66,
        AlarmClockDeviation = 67,
        AlarmFraud = 68,
        AlarmTemporary = 69,
        CorruptConfigAlarm = 70,
        AlarmTimeSync = 71,
        /// <summary>
        /// The three manufacturer alarms are 72 to 74 here and 1 to 3 in EAlarmIconType.
        /// </summary>
        AlarmManufacturer1 = 72,
        AlarmManufacturer2 = 73,
        AlarmManufacturer3 = 74,

        /// <summary>
        /// This is not an alarm
        /// It defines if the device has an alarm to acquit
        /// </summary>
        PendingAlarm = 75,

        /// <summary>
        /// Appending new members after 78 keeps every existing number; inserting one earlier would
        /// shift all later values.
        /// </summary>
        PermanentLeakAlarm = 76,
        EConsoLowFlowAlarm = 77,
        ApplicationAlarm = 78
    }
}
