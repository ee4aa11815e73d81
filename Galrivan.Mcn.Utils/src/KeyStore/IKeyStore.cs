using System.Collections.Generic;

namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// Keys of devices, each key known by its device and its type.
    /// </summary>
    public interface IKeyStore
    {
        /// <summary>
        /// Devices holding at least one key
        /// </summary>
        IEnumerable<IDevice> GetAllDevices();

        /// <summary>
        /// Key of the given type for the device, or null when the store has none.
        /// </summary>
        byte[] GetKeyForDevice(AbstractDeviceId deviceId, int keyType);

        /// <summary>
        /// Adds the key, or replaces the key of the same type of the device.
        /// </summary>
        void AddDeviceKey(AbstractDeviceId deviceId, int keyType, byte[] key);
    }
}
