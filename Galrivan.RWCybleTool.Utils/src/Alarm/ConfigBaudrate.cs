/*
 * Serial baud rates whose integer value equals the rate named; Default is zero and All is minus
 * one.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigBaudrate : int
    {

        Default = 0,
        All = -1,
        Rate300 = 300,
        Rate600 = 600,
        Rate1200 = 1200,
        Rate2400 = 2400,
        Rate4800 = 4800,
        Rate9600 = 9600,
        Rate19200 = 19200,
        Rate38400 = 38400
    }
}
