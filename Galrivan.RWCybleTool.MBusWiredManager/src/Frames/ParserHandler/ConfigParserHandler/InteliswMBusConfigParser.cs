using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.MBusWiredManager.Frames.ParserHandler.ConfigParserHandler
{
    /// <summary>
    /// Parser of the configuration blocks: an answer holds a 0F record, then the blocks asked for in
    /// their order; a write sends the count, the block ids, then their values.
    /// </summary>
    public class InteliswMBusConfigParser : ParameterParser
    {
        /// <summary>
        /// The configuration blocks of a meter, by their id.
        /// </summary>
        public enum Reference : byte
        {
            VOLUME = 0x01,
            PULSE_WEIGHT = 0x02,
            CUSTOMER_ID = 0x03,
            DATE_TIME = 0x04,
            PRIMARY_ADDRESS = 0x05,
            /// <summary>
            /// Alarm register: writing FF 00 clears the alarms.
            /// </summary>
            ALARMS = 0x07,
            /// <summary>
            /// Days of leakage this month (bits 0-7) and this year (bits 8-15).
            /// </summary>
            LEAKAGE = 0x08,
            PEAK_FLOW_THRESHOLD = 0x09,
            /// <summary>
            /// Two periods of use, 6 bytes each.
            /// </summary>
            TIME_OF_USE = 0x0A,
            /// <summary>
            /// Billing days (4 bytes) and months (4 bytes).
            /// </summary>
            BILLING = 0x0C,
            /// <summary>
            /// Flow (bits 0-15, l/h) and rate (bits 16-22) of the volume thresholds.
            /// </summary>
            VOLUME_ABOVE_THRESHOLD = 0x0D,
            VOLUME_BELOW_THRESHOLD = 0x0E,
            ENCRYPTION = 0x10,
            /// <summary>
            /// Hours of test mode left, 0 when the meter is not in test mode.
            /// </summary>
            TEST_MODE = 0x11,
            TEST_116 = 0x12,
            INSTALL = 0x13,
            /// <summary>
            /// Last recalibration: date (type F), version of the tool (8 bytes), serial number of its
            /// licence (8 characters).
            /// </summary>
            LABO_INFORMATION = 0x14,
            /// <summary>
            /// 1 when the battery was replaced, 2 when the meter was also reset to its factory state.
            /// </summary>
            BATTERY = 0x15,
            /// <summary>
            /// Display: volume unit (byte 0), alarm icons shown (byte 1, one bit by icon).
            /// </summary>
            DISPLAY = 0x16,
            /// <summary>
            /// M-Bus medium of the meter, and for gas its pulse kind: uncorrected volume, ten litres a
            /// pulse.
            /// </summary>
            MEDIUM = 0x17,
            UNCORRECTED = 0x18,
            PULSE_X10 = 0x19,
            /// <summary>
            /// Water temperature (float, bytes 4-7) of an ultrasonic meter.
            /// </summary>
            US_WATER_TEMP = 0x70,
            US_K_FLOW_SENSITIVITY = 0x71,
            US_CLQ_FLOW_SENSITIVITY = 0x72,
            /// <summary>
            /// Q3 (2 bytes), DN and ratio of an ultrasonic meter.
            /// </summary>
            US_TYPES_N_RATIO = 0x7B
        }

        public InteliswMBusConfigParser(List<IFrameElement> elements, Dictionary<int, IFrameElementIndexArray> dicElements)
            : base(1, elements, dicElements)
        {
        }
    }
}
