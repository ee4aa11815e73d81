/*
 * Flow-control settings numbered 0 to 4, each tagged with an EnumInformation label equal to its
 * member name; Default is zero and is separate from None at four.
 */
using Galrivan.Mcn.Utils.Enumeration;


namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigFlowControl : int
    {
        [EnumInformation("Default", true)]
        Default = 0,
        [EnumInformation("Hard", true)]
        Hard = 1,
        [EnumInformation("Soft", true)]
        Soft = 2,
        [EnumInformation("Twice", true)]
        Twice = 3,
        [EnumInformation("None", true)]
        None = 4
    }
}
