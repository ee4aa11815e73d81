using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Utils.MBus
{
    /// <summary>
    /// Numbers follow M-Bus device type codes; gaps are intended, and 255 marks an unknown type.
    /// </summary>
    public enum DeviceType : int
    {
        Other = 0x00,
        Oil = 0x01,
        Electricity = 0x02,
        Gas = 0x03,
        Heat = 0x04,
        /// <summary>
        /// Steam metering (kilogram)
        /// </summary>
        Steam = 0x05,
        /// <summary>
        /// Warm water (dedicated heating)
        /// (° C resolution)
        /// </summary>
        WarmWater = 0x06,
        /// <summary>
        /// Water (DN3)
        /// </summary>
        Water = 0x07,
        /// <summary>
        /// Domestic hot water (°C)
        /// </summary>
        HotWater = 0x15,
        /// <summary>
        /// Cold water
        /// </summary>
        ColdWater = 0x16,
        Unknown = 255
    }
}
