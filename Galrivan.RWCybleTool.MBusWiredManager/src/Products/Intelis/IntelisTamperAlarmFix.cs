using Galrivan.RWCybleTool.Utils.Cyble;

namespace Galrivan.RWCybleTool.MBusWiredManager.Products.Intelis
{
    /// <summary>
    /// The tamper alarm of the first Intelis versions is not reliable: it is shown from the
    /// wireless M-Bus version on.
    /// </summary>
    public static class IntelisTamperAlarmFix
    {
        public const byte FixedVersion = 0x41;

        public static bool ShowTamperAlarms(ICyble miu)
        {
            return miu.MiuAddress.Version >= FixedVersion;
        }
    }
}
