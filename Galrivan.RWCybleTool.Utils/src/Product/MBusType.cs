/*
 * Bus variants; Wired is an alias that shares MBus's value, 1.
 */
namespace Galrivan.RWCybleTool.Utils.Product
{
    public enum MBusType
    {
        NoMBus,
        MBus,
        wMBus,
        Wired = MBus,
    }
}
