using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.Transformer;
using FrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;

namespace Galrivan.RWCybleTool.MBusWiredManager
{
    /// <summary>
    /// Fixed header of a wired M-Bus answer (CI 72, EN 13757-3): identification number (BCD),
    /// manufacturer, version, medium, access number, status and signature. The alarms are the bits
    /// of the status byte.
    /// </summary>
    public class WiredHeader : MBusHeader
    {
        /// <summary>
        /// Length of the fixed header, the CI field left out.
        /// </summary>
        public const int Length = 12;

        private static readonly StatusAlarms statusAlarms = new StatusAlarms();

        /// <param name="header">The 12 bytes after the CI field</param>
        public WiredHeader(byte[] header)
        {
            allAlarms.AddRange(statusAlarms.AllAlarms.Select(arg => (EAlarmType)arg));
            Meter = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", header[3], header[2], header[1], header[0]);
            Manufacturer = header[4] + (header[5] << 8);
            Version = header[6];
            Device = header[7];
            MeterManufacturer = Manufacturer;
            MeterVersion = Version;
            MeterDevice = Device;
            AccessNumber = header[8];
            Status = header[9];
            Signature = header[10] + (header[11] << 8);
            Address = header.Take(8).ToArray();
            IsLongHeader = true;
            IsAddressValide = true;
            Norm = FrameManager.Norm.En13757_3;
            pendingAlarms.AddRange(statusAlarms.Parse(Status).Select(arg => (EAlarmType)arg));
        }

        /// <summary>
        /// Status byte: application errors, then the alarm bits.
        /// </summary>
        public byte Status { get; private set; }

        /// <summary>
        /// Configuration word: its bits 8 to 12 give the encryption mode (5 for AES-CBC).
        /// </summary>
        public int Signature { get; private set; }

        /// <summary>
        /// The secondary address as sent: identification, manufacturer, version, medium.
        /// </summary>
        public byte[] Address { get; private set; }

        public bool IsEncrypted
        {
            get { return ((Signature >> 8) & 0x1F) == 5; }
        }

        /// <summary>
        /// Alarms of the status byte: power low, permanent and temporary errors, then the three
        /// manufacturer bits.
        /// </summary>
        private class StatusAlarms : FrameToEnum
        {
            private static readonly List<FrameCommonElement> elements = new List<FrameCommonElement>
            {
                new FrameBitFieldElement(2, (int)EAlarmType.AlarmBattery, EAlarmType.AlarmBattery.ToString()),
                new FrameBitFieldElement(3, (int)EAlarmType.AlarmPermanent, EAlarmType.AlarmPermanent.ToString()),
                new FrameBitFieldElement(4, (int)EAlarmType.AlarmTemporary, EAlarmType.AlarmTemporary.ToString()),
                new FrameBitFieldElement(5, (int)EAlarmType.AlarmManufacturer1, EAlarmType.AlarmManufacturer1.ToString()),
                new FrameBitFieldElement(6, (int)EAlarmType.AlarmManufacturer2, EAlarmType.AlarmManufacturer2.ToString()),
                new FrameBitFieldElement(7, (int)EAlarmType.AlarmManufacturer3, EAlarmType.AlarmManufacturer3.ToString())
            };

            protected override IEnumerable<FrameCommonElement> GetElements()
            {
                return elements;
            }
        }
    }
}
