using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.MBusWiredManager
{
    /// <summary>
    /// Data ids of a meter that are not read from it but set by the manager.
    /// </summary>
    public static class CybleProperty
    {
        /// <summary>
        /// True once the configuration of the meter was written: what was shown of it is old.
        /// </summary>
        public const int ConfigurationChanged = (int)MBusDataId.MeterConfig;
    }
}
