/*
 * Parity settings numbered 0 to 5, each labelled with its own name; Default (0) and None (5) are
 * separate members, so an unset field reads as Default, not None.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigParity : int
    {
        [EnumInformation("Default", true)]
        Default = 0,
        [EnumInformation("Odd", true)]
        Odd = 1,
        [EnumInformation("Even", true)]
        Even = 2,
        [EnumInformation("Mark", true)]
        Mark = 3,
        [EnumInformation("Space", true)]
        Space = 4,
        [EnumInformation("None", true)]
        None = 5
    }
}
