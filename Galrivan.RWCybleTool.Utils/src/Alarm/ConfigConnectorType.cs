/*
 * Connector kinds with sparse fixed values, 32 and 33, then 300 to 302.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigConnectorType : int
    {
        Repeater = 32,
        RepeaterUSB = 33,
        Optical = 300,
        OpticalWithWakeUp = 301,
        InductiveHead = 302
    }
}
