/*
 * Stop-bit settings numbered 0 to 4, with Default at zero; StopByte15 has value 3, not 15, so its
 * number does not carry the count its name suggests.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigStopBit : int
    {
        [EnumInformation("Default", true)]
        Default = 0,
        [EnumInformation("StopByte1", true)]
        StopByte1 = 1,
        [EnumInformation("StopByte2", true)]
        StopByte2 = 2,
        [EnumInformation("StopByte15", true)]
        StopByte15 = 3,
        [EnumInformation("None", true)]
        None = 4
    }
}
