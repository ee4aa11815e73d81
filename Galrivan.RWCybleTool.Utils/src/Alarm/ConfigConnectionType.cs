/*
 * Two enums share the names PrimaryAddress and SecondaryAddress with different values: 1 and 2 in
 * ConfigConnectionType, 0 and 1 in ConfigScanningMode.
 */
using Galrivan.Mcn.Utils.Enumeration;

namespace Galrivan.RWCybleTool.Utils.Alarm
{
    public enum ConfigConnectionType : int
    {
        PointToPoint = 0,
        PrimaryAddress = 1,
        SecondaryAddress = 2,
        Scanning = 3,
        None = 4,
        WNBiSmart = 5
    }

    public enum ConfigScanningMode : int
    {
        PrimaryAddress, SecondaryAddress
    }
}
