/*
 * Data-bit choices where Bits7 and Bits8 carry their bit counts as values and Default is zero.
 */
using Galrivan.Mcn.Utils.Enumeration;


namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigBits : int
    {
        [EnumInformation("Default", true)]
        Default = 0,
        [EnumInformation("Bits7", true)]
        Bits7 = 7,
        [EnumInformation("Bits8", true)]
        Bits8 = 8

    }
}
