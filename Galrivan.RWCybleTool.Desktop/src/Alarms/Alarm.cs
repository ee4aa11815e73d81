using Galrivan.RWCybleTool.Desktop.Resources;
using Galrivan.RWCybleTool.Utils.Alarm;

namespace Galrivan.RWCybleTool.Desktop.Alarms
{
    /// <summary>
    /// An alarm as shown: its text and its icon.
    /// </summary>
    public class Alarm
    {
        public Alarm(EAlarmType type)
            : this(EAlarm.ToIcon(type), type.ToString())
        {
        }

        public Alarm(EAlarmIconType icon)
            : this(icon, icon.ToString())
        {
        }

        private Alarm(EAlarmIconType icon, string name)
        {
            Image = string.Format("/Galrivan.RWCybleTool.Desktop;component/Images/Alarms/{0}.png", icon);
            Title = ResxStrings.ResourceManager.GetString(name, ResxStrings.Culture) ?? name;
        }

        /// <summary>
        /// Address of the icon in the program's resources.
        /// </summary>
        public string Image { get; private set; }

        public string Title { get; private set; }
    }
}
