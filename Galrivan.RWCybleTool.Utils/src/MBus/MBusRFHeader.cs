using System.Linq;
using Galrivan.RWCybleTool.Utils.Alarm;

namespace Galrivan.RWCybleTool.Utils.MBus
{
    public class MBusRFHeader : MBusHeader
    {
        /// <summary>
        /// Shared by all instances; the element list is built once by the static constructor.
        /// </summary>
        private static readonly MBusRFHeaderAlarm headerAlarms = new MBusRFHeaderAlarm();

        public MBusRFHeader(byte[] header)
        { 
            // The supported alarm list is filled even when the header is too short to decode.
            allAlarms.Clear();
            allAlarms.AddRange(headerAlarms.AllAlarms.Select(arg => (EAlarmType) arg));   

            // Too short to decode: manufacturer, version and device keep their defaults.
            if (header.Length < 11)
            {
                return;
            }
            // Little-endian: header[2] is the low byte and header[3] the high byte.
            Manufacturer = (header[3] << 8) + header[2];
            Version = header[8];
            Device = header[9];
            Meter = string.Empty;
            // This reads header[10], so the header needs at least 11 bytes.
            IsLongHeader = (0x72 == header[10] || 0x8b == header[10]);

            Initialyze(header);
        }

        /// <summary>
        /// Remplace la position a l'enreg [pos] en fonction du short et long header
        /// </summary>
        /// <param name="pos">Position de l'enreg en court</param>
        /// <returns></returns>
        public int Pos(int pos)
        {
            // The long header inserts 8 bytes of meter identification after index 10, so later
            // positions move by 8. For example, 12 becomes 20.
            return IsLongHeader && pos > 10 ? pos + 8 : pos;
        }

        public int DataBloc
        {
            get
            {
                return Pos(17);
            }
        }

        /// <summary>
        /// Initialisation du header
        /// (Nouveau)Numéro, Tyme de média, Type d'Appareil et Options
        /// .
        /// </summary>
        /// <param name="header">Header en brut</param>
        private void Initialyze(byte[] header)
        {
            if (IsLongHeader)
            {
                MeterAddress(header);
            }

            // Too short to hold the status byte: no alarms are parsed.
            if (header.Length <= Pos(12))
            {
                return;
            }
            // Alarms come from the status byte, whose position depends on the header length.
            pendingAlarms.AddRange(headerAlarms.Parse(header[Pos(12)]).Select(arg => (EAlarmType) arg));          
        }

        private void MeterAddress(byte[] header)
        {
            if (header.Length < 19)
            {
                return;
            }
            // The meter address is stored little-endian in bytes 11 to 14 and formatted as 8 hex
            // digits.
            uint meter = ((uint) header[14]) << 24;
            meter += ((uint) header[13]) << 16;
            meter += ((uint) header[12]) << 8;
            meter += header[11];
            Meter = string.Format("{0:X8}", meter);
            MeterManufacturer = (header[16] << 8) + header[15];
            MeterVersion = header[17];
            MeterDevice = header[18];
        }
    }
}
