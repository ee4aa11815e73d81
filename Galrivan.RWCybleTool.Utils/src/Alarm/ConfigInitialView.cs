/*
 * Three view choices, Main, Parameters and Frames, numbered 0 to 2, so an unset value reads as
 * Main.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigInitialView : int
    {
        [EnumInformation("Main", true)]
        Main = 0,
        [EnumInformation("Parameters", true)]
        Parameters = 1,
        [EnumInformation("Frames", true)]
        Frames = 2
    }
}
