using Galrivan.RWCybleTool.Manager.Utils.MBus.Cyble;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.MBus;
using Galrivan.RWCybleTool.Utils.MBus.Data;

namespace Galrivan.RWCybleTool.Manager.Utils.MBus.Helper
{
    /// <summary>
    /// Utilitary class on MBus device Medium value, stored inside a MIU object
    /// </summary>
    public class MediumHelper
    {
        public static void SetMedium(ICyble miu, DeviceType medium)
        {
            miu.SetData(MBusDataId.MBusDeviceID, medium);
            // The display name is derived from the same byte value, so it stays consistent with
            // the stored device ID.
            miu.SetData(MBusDataId.MBusDeviceTypeName, MBusHeader.DeviceName((byte)medium) );
        }

        public static DeviceType Medium(ICyble miu)
        {
            DeviceType? result = (DeviceType?)miu.GetDataValue(MBusDataId.MBusDeviceID);
            // When no device ID has been stored, the medium falls back to DeviceType.NA instead of
            // failing.
            return result ?? DeviceType.NA;
        }

        public static DeviceType Medium(byte value)
        {
            // Any byte value is accepted, even one with no matching DeviceType member.
            return (DeviceType)value;
        }

        public static byte MediumAsByte(ICyble miu)
        {
            return (byte)Medium(miu);
        }
        public static byte MediumAsByte(DeviceType medium)
        {
            return (byte)medium;
        }
    }
}
