using System.Collections.Generic;
using Galrivan.RWCybleTool.Manager.Utils.Frames.Scanning;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Alarm;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.MBusWiredManager.Scanning
{
    /// <summary>
    /// A meter found by a scan of the bus.
    /// </summary>
    public class ScanningAnswer : IScanningAnswer
    {
        public ScanningAnswer(IFrameBase frame, int primaryAddress)
        {
            MiuId = frame.MiuId;
            PrimaryAddress = primaryAddress;
            SecondaryAddress = frame.Meter;
            Device = frame.Device;
            Version = frame.Version;
            ProductType = ProductHelper.VersionToProduct(frame.Version, frame.ManufacturerId);
            Manufacturer = frame.Manufacturer;
        }

        public string MiuId { get; private set; }

        public int PrimaryAddress { get; private set; }

        public string SecondaryAddress { get; private set; }

        public byte Device { get; private set; }

        public byte Version { get; private set; }

        public ProductType ProductType { get; private set; }

        public string Manufacturer { get; private set; }
    }

    /// <summary>
    /// The meters found by the last scan, and the reading of one of them.
    /// </summary>
    public static class ScanningHelper
    {
        public static List<IScanningAnswer> Answers { get; } = new List<IScanningAnswer>();

        /// <summary>
        /// A meter picked from the scan is then read as the scan reached it: by its primary or its
        /// secondary address.
        /// </summary>
        public static void ConfigFromScanningToReading()
        {
            Configuration.ConnectionType = Configuration.ScanningMode == ConfigScanningMode.PrimaryAddress
                ? ConfigConnectionType.PrimaryAddress
                : ConfigConnectionType.SecondaryAddress;
        }
    }
}
