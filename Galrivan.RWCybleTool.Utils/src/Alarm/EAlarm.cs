using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    /// <summary>
    /// This class defines an alarm with all methods to retreive his proprieties
    /// </summary>
    public class EAlarm
    {
        /// <summary>
        /// Gives the associated icon of an EAlarmType 
        /// </summary>
        /// <param name="alarm">The type of alarm</param>
        /// <returns>The icon type corresponding</returns>
        public static EAlarmIconType ToIcon(EAlarmType alarm)
        {
            // Maps each alarm type to the icon of the same name.
            switch (alarm)
            {
                case EAlarmType.AlarmBattery:
                    return EAlarmIconType.AlarmBattery;
                case EAlarmType.AlarmManufacturer1:
                    return EAlarmIconType.AlarmManufacturer1;
                case EAlarmType.AlarmManufacturer2:
                    return EAlarmIconType.AlarmManufacturer2;
                case EAlarmType.AlarmManufacturer3:
                    return EAlarmIconType.AlarmManufacturer3;
                case EAlarmType.AlarmPermanent:
                    return EAlarmIconType.AlarmPermanent;
                case EAlarmType.AlarmTemporary:
                    return EAlarmIconType.AlarmTemporary;
                // Any type not listed is shown with the permanent alarm icon.
                default:
                    return EAlarmIconType.AlarmPermanent;
            }
        }
    }
}
