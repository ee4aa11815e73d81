/*
 * Six alarm icon kinds numbered 0 to 5; their values differ from the same-named members of
 * EAlarmType.
 */
namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum EAlarmIconType : int
    {
        AlarmBattery = 0,
        AlarmManufacturer1 = 1,
        AlarmManufacturer2 = 2,
        AlarmManufacturer3 = 3,
        AlarmPermanent = 4,
        AlarmTemporary = 5
    }
}
