using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Utils.Frames.Builder.Information
{
    /// <summary>
    /// Data ids of a module's identity, as its information frame gives them (MBusDataId values).
    /// </summary>
    public enum LongDataId
    {
        ManufacturerId = (int)MBusDataId.Manufacturer,
        SerialNumber = (int)MBusDataId.SerialNumber,
        MediumType = (int)MBusDataId.MediumDescription,
        Version = (int)MBusDataId.ProductGeneration,
        HeaderStatus = (int)MBusDataId.State
    }

    /// <summary>
    /// Data ids of how the module is reached and of its errors.
    /// </summary>
    public enum ProductDataId
    {
        BaudRate = (int)MBusDataId.Baudrate,
        Address = (int)MBusDataId.PrimaryAddress,
        Identification = (int)MBusDataId.SecondaryAddress,
        LongError = (int)MBusDataId.Alarms
    }

    public enum VersionInfoDataId
    {
        OperatingPlatformVersion = (int)MBusDataId.Operating
    }

    public enum ProductDataIdMBusV2
    {
        RadioTx = (int)MBusDataId.NormInfo
    }

    public static class InformationDataIdExtension
    {
        public static int Value(this LongDataId id)
        {
            return (int)id;
        }

        public static int Value(this ProductDataId id)
        {
            return (int)id;
        }
    }
}
