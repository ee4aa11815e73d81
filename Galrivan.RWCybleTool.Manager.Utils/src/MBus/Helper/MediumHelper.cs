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
            miu.SetData(MBusDataId.Medium, medium);
            // The display name is derived from the same byte value, so it stays consistent with
            // the stored device ID.
            miu.SetData(MBusDataId.MediumDescription, MBusHeader.DeviceName((byte)medium) );
        }

        public static DeviceType Medium(ICyble miu)
        {
            DeviceType? result = (DeviceType?)miu.GetDataValue(MBusDataId.Medium);
            // When no device ID has been stored, the medium falls back to DeviceType.Unknown instead of
            // failing.
            return result ?? DeviceType.Unknown;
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
