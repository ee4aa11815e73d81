namespace Galrivan.MBusDriver.API.DataObject.Header
{
    /// <summary>
    /// Identification of the device in an M-Bus frame header; a field the header lacks is null.
    /// </summary>
    public class HeaderBlock
    {
        /// <summary>
        /// Identification number (serial number) of the device
        /// </summary>
        public int? IdNumber { get; set; }

        /// <summary>
        /// Version of the device
        /// </summary>
        public int? Version { get; set; }

        /// <summary>
        /// Manufacturer code as its 16-bit number
        /// </summary>
        public int? ManufacturerIdNumber { get; set; }

        /// <summary>
        /// Device type (medium)
        /// </summary>
        public int? DeviceType { get; set; }
    }
}
