using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Transformer;

namespace Galrivan.RWCybleTool.Utils.MBus
{
    /// <summary>
    /// Trame MBUS RT
    /// </summary>
    internal class MBusRFHeaderAlarm : FrameToEnum
    {
        /// <summary>
        /// Lise des commandes disponibles
        /// </summary>
        private static readonly List<FrameCommonElement> elements;

        /// <summary>
        /// Initialisation des commandes accessibles
        /// </summary>
        static MBusRFHeaderAlarm()
        {
            elements = new List<FrameCommonElement>();
            // The number is a bit position in the header status byte; each set bit raises that
            // alarm.
            Add(2, EAlarmType.AlarmBattery);
            Add(3, EAlarmType.AlarmPermanent);
            Add(4, EAlarmType.AlarmRealTimeRemoval);
        }

        private static void Add(byte pos, EAlarmType type)
        {
            elements.Add(new FrameBitFieldElement(pos, (int)type, type.ToString()));
        }
        /// <summary>
        /// Donne la liste des commandes
        /// </summary>
        /// <returns>Liste de tous les élements du verrou</returns>
        protected override IEnumerable<FrameCommonElement> GetElements()
        {
            return elements;
        }
    }
}
