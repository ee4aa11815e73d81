/*
 * Keeps each device's keys in memory, one Device for each identifier, matched through
 * AbstractDeviceId.Equals, with the keys ordered by type. Key arrays are cloned on the way in and
 * on the way out, so a caller that changes or clears its array leaves the stored key unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galrivan.Mcn.Utils.KeyStore
{
    /// <summary>
    /// Key store held in memory.
    /// </summary>
    public class KeyStore : IKeyStore
    {
        private readonly List<Device> devices = new List<Device>();

        private KeyStore()
        {
        }

        /// <summary>
        /// An empty store
        /// </summary>
        public static IKeyStore Create()
        {
            return new KeyStore();
        }

        /// <inheritdoc />
        public IEnumerable<IDevice> GetAllDevices()
        {
            // A new list, so devices added after the call do not appear in what the caller
            // enumerates.
            return devices.ToList();
        }

        /// <inheritdoc />
        public byte[] GetKeyForDevice(AbstractDeviceId deviceId, int keyType)
        {
            var device = Find(deviceId);
            byte[] key;
            return device != null && device.Keys.TryGetValue(keyType, out key) ? (byte[])key.Clone() : null;
        }

        /// <inheritdoc />
        public void AddDeviceKey(AbstractDeviceId deviceId, int keyType, byte[] key)
        {
            var device = Find(deviceId);
            if (device == null)
            {
                device = new Device(deviceId);
                devices.Add(device);
            }

            // The indexer replaces a key of the same type instead of throwing, so a repeated type,
            // such as one read twice by KeyStorePersister.Load, keeps the last key.
            device.Keys[keyType] = (byte[])key.Clone();
        }

        private Device Find(AbstractDeviceId deviceId)
        {
            return devices.FirstOrDefault(device => device.DeviceId.Equals(deviceId));
        }

        /// <summary>
        /// A device and its keys by type
        /// </summary>
        internal class Device : IDevice
        {
            public Device(AbstractDeviceId deviceId)
            {
                DeviceId = deviceId;
                // Sorted by type, so KeyStorePersister.Save writes the keys in ascending type
                // order.
                Keys = new SortedDictionary<int, byte[]>();
            }

            public AbstractDeviceId DeviceId { get; private set; }

            public SortedDictionary<int, byte[]> Keys { get; private set; }
        }
    }
}
