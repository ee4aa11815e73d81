/*
 * Fixed-width text key for a device built from a frame Header; CybleManager.GetCyble(Header)
 * compares these strings. Example: manufacturer 5, version 2, device 7, meter "123" gives
 * "0005-02-07-00000123".
 */
using Galrivan.RWCybleTool.Utils.Frames;

namespace Galrivan.RWCybleTool.Utils.Cyble
{
    public class MBusAddress : IMBusAddress
    {
        public int Address { get; private set; }

        public int Manufacturer { get; private set; }

        public byte Version { get; private set; }

        public byte Device { get; private set; }

        public MBusAddress(Header header)
        {
            // int.Parse throws FormatException when Meter is not an integer string.
            Address = int.Parse(header.Meter);
            Manufacturer = header.Manufacturer;
            Version = header.Version;
            Device = header.Device;
        }

        public override string ToString()
        {
            return string.Format("{0:0000}-{1:00}-{2:00}-{3:00000000}", Manufacturer, Version, Device, Address);
        }
    }
}
